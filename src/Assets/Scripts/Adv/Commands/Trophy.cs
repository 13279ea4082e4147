/*
 * Script command for a trophy code: SetCommand calls main.ApiGetTrophy with it, and Exec calls
 * main.StartTrophy without waiting.
 */
namespace Adv.Commands
{
    public class Trophy : Base
    {
        string code;

        public Trophy()
        {
        }

        public override void SetCommand(Command cmd)
        {
            code = ArgNext(cmd, string.Empty);
            main.ApiGetTrophy(code);
        }

        public override System.Collections.IEnumerator Exec()
        {
            main.StartTrophy(code);
            yield break;
        }
    }
}
