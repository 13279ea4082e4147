/*
 * Script command that switches to the SNS view under a header. SetCommand makes that header
 * current and stores the right character, background image and visibility in the chapter SNS entry
 * for it, which Text commands then append their ids to while the view is shown. Exec clears the
 * current message and waits on main.StartSns.
 */
using Adv.Data.Chapter;

namespace Adv.Commands
{
    public class StartSns : Base
    {
        string headerText;
        string rightCharaId;
        string bgGeneralImageId;

        public StartSns()
        {
        }

        public override void SetCommand(Command cmd)
        {
            headerText = ArgNext(cmd, string.Empty);
            rightCharaId = ArgNext(cmd, string.Empty);
            bgGeneralImageId = ArgNext(cmd, string.Empty);

            main.CurrentSnsHeaderText = headerText;
            
            Data.Chapter.Sns snsData = main.chapterDataManager.SnsData;
            var data = snsData.GetOrCreate(headerText);
            data.RightCharaProfileId = rightCharaId;
            data.BgGeneralImageId = bgGeneralImageId;
            data.IsVisible = true;
        }

        public override System.Collections.IEnumerator Exec()
        {
            main.DeleteMessage();
            yield return main.StartSns(headerText, rightCharaId, bgGeneralImageId);
            yield break;
        }
    }
}
