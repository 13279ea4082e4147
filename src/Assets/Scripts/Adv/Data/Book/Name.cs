/*
 * Maps placeholder ids to display names and substitutes them into text. ReplaceAll either replaces
 * each id in turn across the whole string, or, when given a list, scans character by character
 * through Replace and records where each inserted name lies in the output.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Adv.Data.Book
{
    [System.Serializable]
    public class Name
    {
        [SerializeField]
        List<Data> datas = new List<Data>();


        [System.Serializable]
        public class Data
        {
            public string Id;
            public string Name;
     
        }

        public Data GetOrCreate(string id)
        {
            var data = datas.Find(a => a.Id == id);
            if (data == null)
            {
                data = new Data() { Id = id };
                datas.Add(data);
            }
            return data;
        }

        public string GetName(string id)
        {
            var data = datas.Find(a => a.Id == id);
            if (data != null)
            {
                return data.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// In the scanning branch, the caller's list is cleared and then filled with the output
        /// start and end offsets of each inserted name. Example: with id X mapped to Bob, text aXc
        /// becomes aBobc with the pair (1, 4). Without a list, entries are applied in order over
        /// the whole text, so a name can itself be rewritten by a later entry.
        /// </summary>
        public string ReplaceAll(string text, List<KeyValuePair<int,int>> ignoreEncodings = null)
        {
            if (ignoreEncodings != null)
            {
                ignoreEncodings.Clear();
                var out_str = new StringBuilder();

                for (var start = 0; start < text.Length;start++)
                {
                    int s, e;
                    if (Replace(out_str, text, ref start, out s, out e))
                    {
                        // Replace has already moved start past the matched id; stepping back one
                        // cancels the loop's increment.
                        start--;
                        ignoreEncodings.Add(new KeyValuePair<int, int>(s, e));
                    }
                    else
                    {
                        out_str.Append(text[start]);
                    }
                }

                return out_str.ToString();
            }
            else
            {
                foreach (var data in datas)
                {
                    text = text.Replace(data.Id, data.Name);
                }
                return text;
            }
        }

        /// <summary>
        /// The first entry in list order whose id matches at pos wins, so an id that is a prefix of
        /// a later one shadows it.
        /// </summary>
        bool Replace(StringBuilder builder, string text, ref int pos, out int start, out int end)
        {
            start = 0;
            end = 0;
            foreach (var data in datas)
            {
                var remain = text.Length - pos;
                if (remain < data.Id.Length)
                {
                    continue;
                }
                var str = text.Substring(pos, data.Id.Length);
                if (str == data.Id)
                {
                    start = builder.Length;
                    end = data.Name.Length + start;
                    builder.Append(data.Name);

                    pos += data.Id.Length;

                    return true;
                }
            }


            return false;
        }
    }
}
