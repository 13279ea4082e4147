/*
 * Records which direction effects are playing, keyed by id, so that their parameters are kept in
 * the chapter save.
 */
using System.Collections.Generic;
using UnityEngine;
using Adv;

namespace Adv.Data.Chapter
{
    [System.Serializable]
    public class Direction
    {
        [System.Serializable]
        public class Data {
            public int id;
            public float time;
            public Color color;
            public bool bBgOnly;
            public float blurSize;
            public global::Adv.Character.DisplayPos pos;
        }

        [SerializeField]
        public List<Data> playDirections = new List<Data>();

        /// <summary>
        /// Updates the entry in place if the id is already present, otherwise appends one; either
        /// way all five settings are overwritten, so each id occurs at most once when added through
        /// here.
        /// </summary>
        public void Add(int id, float time, Color color, bool bBgOnly, float blurSize, global::Adv.Character.DisplayPos pos)
        {
            var data = playDirections.Find(a => a.id == id);
            if(data == null)
            {
                data = new Data();
                data.id = id;
                playDirections.Add(data);
            }
            data.time = time;
            data.color = color;
            data.bBgOnly = bBgOnly;
            data.blurSize = blurSize;
            data.pos = pos;
        }

        /// <summary>
        /// An unknown id is ignored.
        /// </summary>
        public void Remove(int id)
        {
            var data = playDirections.Find(a => a.id == id);
            if(data != null)
            {
                playDirections.Remove(data);
            }
        }

        public void RemoveAll()
        {
            playDirections.Clear();
        }
    }
}
