/*
 * Script command that opens a timed choice, passing a limit time, the two flags and the choice
 * number to main.ResetCurrentSelect.
 */
namespace Adv.Commands {
    public class StartSelTime : Base {
        int choiceNumber;
        int limitTime;
        bool bAll;
        bool bTutorialSkip;

        public StartSelTime () {
        }

        public override void SetCommand (Command cmd) {
            limitTime = ArgNextInt(cmd);
            // A limit of zero or less is replaced by 10, so a script that passes 0 or -3 gets a 10
            // limit.
            if (limitTime <= 0) {
                limitTime = 10;
            }
            bAll = ArgNextBool(cmd);
            bTutorialSkip = ArgNextBool(cmd);
            choiceNumber = cmd.choiceNumber;
            main.SetCache();
        }

        public override System.Collections.IEnumerator Exec () {
            main.ResetCurrentSelect(SelectInfo.SelectType.Time, choiceNumber, limitTime, string.Empty, string.Empty, bAll, bTutorialSkip);
            yield break;
        }
    }
}
