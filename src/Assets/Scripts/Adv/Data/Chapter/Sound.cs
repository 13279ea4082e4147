using System.Collections.Generic;

namespace Adv.Data.Chapter
{
    // 再開用: 鳴っている BGM とループ SE
    [System.Serializable]
    public class Sound
    {
        public int bgmId = -1;
        public List<int> seIds = new List<int>();
    }
}
