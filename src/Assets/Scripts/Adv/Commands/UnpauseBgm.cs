/*
 * Script command that resumes paused background music through Sound.Manager.UnPauseBGM with the
 * fade time from its argument.
 */
namespace Adv.Commands
{
    public class UnpauseBgm : Base
    {
        float fadeTime;

        public UnpauseBgm()
        {
        }

        public override void SetCommand(Command cmd)
        {
            fadeTime = ArgNextFloat(cmd);
        }

        public override System.Collections.IEnumerator Exec()
        {
            Sound.Manager.UnPauseBGM(fadeTime);
            yield break;
        }
    }
}
