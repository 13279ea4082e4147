/*
 * Bundles the chapter's saved state into one SaveData object: one sub-object per area, such as
 * background, characters, sound, direction, message and selection, plus the current script id, the
 * chapter version and the chosen word ids.
 */
using System.Collections.Generic;

namespace Adv.Data.Chapter
{
    [System.Serializable]
    public class ChapterData : SaveData
    {
        public Bg bg = new Bg();
        public Character character = new Character();
        public Sound sound = new Sound();
        public DispParameter parameter = new DispParameter();
        public Sns sns = new Sns();
        public int currentScriptId;
        public int chapterVersion;
        public Direction direction = new Direction();
        public Message message = new Message();
        public Select select = new Select();
        public List<int> choicedWordIds = new List<int>();
    }
}
