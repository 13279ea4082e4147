/*
 * Script command that opens a text-type choice; it keeps only the two flags and the choice number,
 * and Exec passes empty strings and a limit time of 0 to main.ResetCurrentSelect.
 */
namespace Adv.Commands {
    public class StartSelText : Base {
        bool bAll;
        int choiceNumber;
        bool bTutorialSkip;

        public StartSelText () {
        }

        public override void SetCommand (Command cmd) {
            bAll = ArgNextBool(cmd);
            bTutorialSkip = ArgNextBool(cmd);
            choiceNumber = cmd.choiceNumber;
            main.SetCache();
        }

        public override System.Collections.IEnumerator Exec () {
            main.ResetCurrentSelect(SelectInfo.SelectType.Text, choiceNumber, 0, string.Empty, string.Empty, bAll, bTutorialSkip);
            yield break;
        }
    }
}
