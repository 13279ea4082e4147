/*
 * Keeps per-character outfit and hair choices for the book, with a history of earlier values so
 * that script commands can refer back to them. SaveOutfit and SaveHair push the current value onto
 * a front-inserted history once per command id. GetOutfitId and GetHairId turn a requested id into
 * a real one using that history. ClearChapterData resets the per-command guards so that a new
 * chapter records again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Adv.Data.Book
{
    [System.Serializable]
    public class CustomCharacter
    {
        [SerializeField]
        List<Data> datas = new List<Data>();


        [System.Serializable]
        public class Data
        {
            public string Id;
            public int CharaId;

            public int BaseId;
            public int OutfitId;
            public int HairId;

            public int lastSetOutfitCommandId;
            public int lastSetHairCommandId;

            /// <summary>
            /// マイナスの値取得用のスタック（pushが前、popが末尾）
            /// </summary>
            public List<int> OldOutfitIds = new List<int>();

            /// <summary>
            /// マイナスの値取得用のスタック（pushが前、popが末尾）   
            /// </summary>
            public List<int> OldHairIds = new List<int>();

            /// <summary>
            /// Pushes the current OutfitId to the front of OldOutfitIds without changing OutfitId.
            /// A repeated call with the same cmdId does nothing, so replaying one command does not
            /// stack duplicates.
            /// </summary>
            public void SaveOutfit(int cmdId)
            {
                if (lastSetOutfitCommandId == cmdId)
                {
                    return;
                }
                lastSetOutfitCommandId = cmdId;
                OldOutfitIds.Insert(0, OutfitId);
            }

            public void SaveHair(int cmdId)
            {
                if (lastSetHairCommandId == cmdId)
                {
                    return;
                }

                lastSetHairCommandId = cmdId;
                OldHairIds.Insert(0, HairId);
            }

            public int GetOutfitId(int id)
            {
                return GetId(OldOutfitIds, id, OutfitId);
            }

            public int GetHairId(int id)
            {
                return GetId(OldHairIds, id, HairId);
            }

            /// <summary>
            /// Non-negative ids pass through, -1 means the current value, and -2, -3 and so on step
            /// back through the history. Example: with current 5 and history [3, 7], -2 gives 3, -3
            /// gives 7, and -4 runs past the end and gives 5.
            /// </summary>
            public int GetId(List<int> old, int id, int defaultValue)
            {
                if (id >= 0)
                {
                    return id;
                }
                if (id == -1)
                {
                    return defaultValue;
                }
                // ここに来る時は-2以下

                // -2は0に戻す
                id = -id - 2;
                // マイナスして-2して元のリストのインデックスになったか
                if (id < old.Count)
                {
                    // まだ戻せる
                    return old[id];
                }
                else
                {
                    // これ以上は戻せない
                    return defaultValue;
                }
            }
        }

        public Data Get(string id)
        {
            return datas.Find(p => p.Id == id);
        }

        /// <summary>
        /// Unlike Get, this never returns null: a missing id gets a new entry with zero ids and
        /// empty histories, added to the saved list.
        /// </summary>
        public Data GetOrCreate(string id)
        {
            var data = Get(id);
            if (data == null)
            {
                data = new Data();
                data.Id = id;
                datas.Add(data);
            }

            return data;
        }

        public void ClearChapterData()
        {
            if (datas != null)
            {
                foreach (var d in datas)
                {
                    d.lastSetOutfitCommandId = 0;
                    d.lastSetHairCommandId = 0;
                }
            }
        }

    }
}
