/*
 * Script command that reads no arguments and whose Exec ends at once.
 */
namespace Adv.Commands
{
    public class WaitBgAnim : Base
    {
        public WaitBgAnim()
        {
        }

        public override void SetCommand(Command cmd)
        {
        }

        public override System.Collections.IEnumerator Exec()
        {
            yield break;
        }
    }
}
