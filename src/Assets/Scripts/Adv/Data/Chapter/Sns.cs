/*
 * Holds each SNS room's command-id log, keyed by header text.
 */
using System.Collections.Generic;

namespace Adv.Data.Chapter
{
    // SNS のルームごとのログ (コマンドID)
    [System.Serializable]
    public class Sns
    {
        public List<Data> datas = new List<Data>();

        [System.Serializable]
        public class Data
        {
            public string HeaderText;
            public List<int> Logs = new List<int>();
            public bool IsSuspend;
            public bool IsVisible;
            public string RightCharaProfileId;
            public string BgGeneralImageId;
        }

        public Data GetOrCreate(string headerText)
        {
            // Linear search that takes the first room with that header. A new room gets empty Logs
            // and is neither suspended nor visible.
            var data = datas.Find(a => a.HeaderText == headerText);
            if (data == null)
            {
                data = new Data() { HeaderText = headerText };
                datas.Add(data);
            }
            return data;
        }

        /// <summary>
        /// Hides and unsuspends every room but keeps its logs and settings.
        /// </summary>
        public void SetDisable()
        {
            foreach (var d in datas)
            {
                d.IsVisible = false;
                d.IsSuspend = false;
            }
        }
    }
}
