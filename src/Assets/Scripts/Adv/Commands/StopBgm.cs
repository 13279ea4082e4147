/*
 * Script command that stops background music: SetCommand records that no BGM is playing by setting
 * bgmId to -1, and Exec stops playback with the given fade time.
 */
using Adv.Data.Chapter;

namespace Adv.Commands
{
    public class StopBgm : Base
    {
        public float fadeTime;

        public StopBgm()
        {
        }

        public override void SetCommand(Command cmd)
        {
            fadeTime = ArgNextFloat(cmd);

            Data.Chapter.Sound soundData = main.chapterDataManager.SoundData;
            soundData.bgmId = -1;
        }

        public override System.Collections.IEnumerator Exec()
        {
            Sound.Manager.StopBGM(fadeTime);
            yield break;
        }
    }
}
