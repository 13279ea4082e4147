/*
 * Stores the chapter's background id and horizontal offset, plus one position record per display
 * slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Adv.Data.Chapter
{
    [System.Serializable]
    public class Bg
    {
        public int bgId = -1;
        [Range(-100, 100)]
        public int deltaX;

        [System.Serializable]
        public class CharaPos
        {
            public global::Adv.Character.DisplayPos Kind;
            public int Pos;
            public int Speed;
            public bool IsValid;
        }

        public List<CharaPos> charaPos = new List<CharaPos>();


        /// <summary>
        /// Creates and stores a record on the first lookup of a kind, so the result is never null
        /// and each kind appears once in charaPos.
        /// </summary>
        public CharaPos GetCharaPos(global::Adv.Character.DisplayPos kind)
        {
            var data = charaPos.Find(p => p.Kind == kind);
            if (data == null)
            {
                data = new CharaPos();
                data.Kind = kind;
                charaPos.Add(data);
            }
            return data;
        }
    }
}
