/*
 * Tracks each on-screen character's face, position, blush, focus, colour and feeling for the
 * chapter, plus a shared root x position. Records are looked up by id and created on demand, or
 * gathered by display slot.
 */
using Adv;
using System.Collections.Generic;
using UnityEngine;

namespace Adv.Data.Chapter
{
    [System.Serializable]
    public class Character
    {
        [SerializeField]
        List<Data> datas = new List<Data>();
        public float rootPosX;

        [System.Serializable]
        public class Data
        {
            public string Id;
            public int FaceId;
            /// <summary>
            /// Both positions start as Invalid, so a freshly created record matches no real slot
            /// until one is set.
            /// </summary>
            public global::Adv.Character.DisplayPos Pos = global::Adv.Character.DisplayPos.Invalid;
            public global::Adv.Character.DisplayPos CurrentPos = global::Adv.Character.DisplayPos.Invalid;
            public bool IsBlush;
            public bool IsIn;
            public bool IsFocus;
            public UnityEngine.Color Color = UnityEngine.Color.white;
            public global::Adv.Character.FeelingType FeelingType = global::Adv.Character.FeelingType.None;
        }

        /// <summary>
        /// Returns the stored list itself, so changes made through it go into the saved state.
        /// </summary>
        public List<Data> GetAll()
        {
            return datas;
        }

        /// <summary>
        /// Never returns null; an unknown id adds a new default record.
        /// </summary>
        public Data Get(string id)
        {
            var data = datas.Find(p => p.Id == id);
            if (data == null)
            {
                data = new Data();
                data.Id = id;
                datas.Add(data);
            }
            return data;
        }

        /// <summary>
        /// Asking for Center also collects characters at CenterLeft and CenterRight; other slots
        /// match exactly.
        /// </summary>
        public Data[] Get(global::Adv.Character.DisplayPos pos)
        {
            var list = new List<Data>();
            foreach (var d in datas)
            {
                if(d.Pos == pos)
                {
                    list.Add(d);
                }
                else if(pos == global::Adv.Character.DisplayPos.Center)
                {
                    if(d.Pos == global::Adv.Character.DisplayPos.CenterLeft || d.Pos == global::Adv.Character.DisplayPos.CenterRight)
                    {
                        list.Add(d);
                    }
                }
            }
            return list.ToArray();
        }
    }
}
