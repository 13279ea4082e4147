/*
 * Script command that opens an image-type choice: SetCommand stores a caption text, two flags and
 * the command's choice number, and Exec passes them to main.ResetCurrentSelect with a limit time
 * of 0 and an empty second string.
 */
namespace Adv.Commands {
    public class StartSelImage : Base {
        int choiceNumber;
        string text;
        bool bAll;
        bool bTutorialSkip;

        public StartSelImage () {
        }

        public override void SetCommand(Command cmd) {
            text = ArgNext(cmd, string.Empty);
            bAll = ArgNextBool(cmd);
            bTutorialSkip = ArgNextBool(cmd);
            choiceNumber = cmd.choiceNumber;
            main.SetCache();
        }

        public override System.Collections.IEnumerator Exec() {
            main.ResetCurrentSelect(SelectInfo.SelectType.Image, choiceNumber, 0, text, string.Empty, bAll, bTutorialSkip);
            yield break;
        }
    }
}
