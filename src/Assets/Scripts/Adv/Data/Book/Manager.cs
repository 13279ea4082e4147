/*
 * Holds one book's parameters and values and saves them to a file named per book id. Parameters
 * live in a dictionary keyed by code; the getters return 0 or an empty string for unknown codes.
 * Overwrite fills them from the book start response, SetParameter changes single values, clamping
 * gauge types to their maximum, and the GetPost methods build request arrays from them. SetCache
 * marks the data dirty, and Save writes only when SetCache has been called since the last Save.
 */
using System.Collections.Generic;
using UnityEngine;
using Network.Api;

namespace Adv.Data.Book
{
    public class Manager
    {
        BookData data = new BookData();
        bool bDirty = false;
            
        public CustomCharacter CustomCharaData
        {
            get
            {
                return data.customCharacter;
            }
        }

        public Name NameData
        {
            get
            {
                return data.name;
            }
        }

        public bool Load(int bookId)
        {
            // The file name is the MD5 hash of "book_data_" plus the id, for example of
            // book_data_12 for book 12.
            data.FileName = Crypt.MD5.Hash("book_data_" + bookId.ToString());
            return data.Load();
        }

        public void Save()
        {
            if(bDirty)
            {
                // The flag is cleared before writing, so a second Save call does nothing until
                // SetCache is called again.
                bDirty = false;
                data.Save();
            }
        }

        public void SetCache()
        {
            data.SetCache();
            bDirty = true;
        }

        public void DeleteFile(int bookId)
        {
            data.FileName = Crypt.MD5.Hash("book_data_" + bookId.ToString());
            data.Delete();
        }

        public void Overwrite(Network.Api.BookStartChapter.BookParamerer[] parameters, Network.Api.BookStartChapter.BookValue[] bookValues)
        {
            // A null parameter array is skipped, but the book values are still written below.
            if(parameters != null)
            {
                foreach (var p in parameters)
                {
                    // Each incoming entry replaces the whole entry for its code; codes absent from
                    // the array keep their old values.
                    this.data.parameters[p.code] = new BookData.Data()
                    {
                        id = p.id,
                        code = p.code,
                        name = p.name,
                        value = p.value,
                    };
                }
            }
            this.data.OverwriteBookValue(bookValues);

            SetCache();
        }

        public int GetParameter(string code)
        {
            BookData.Data d = null;
            if (data.parameters.TryGetValue(code, out d))
            {
                return d.value;
            }
            return 0;
        }

        public void SetParameter(string code, int value)
        {
            // An entry created here has id 0, so the GetPost methods leave it out.
            if(!data.parameters.ContainsKey(code))
            {
                data.parameters[code] = new BookData.Data();
                data.parameters[code].code = code;
            }

            // With no cached metadata or no matching parameter, the value is stored as given.
            // Example: a Gauge parameter with max_varue 100 set to 150 stores 100, while -20 stays
            // -20.
            var meta = Network.InGamePollingManager.BookMetaChache;
            if (meta != null)
            {
                var p = meta.GetBookParameterFromParameterCode(code);
                if (p != null)
                {
                    // APIを見て制限値を越えないように
                    if(p.type == (int)Network.ParameterType.Gauge)
                    {
                        // 制限値あり
                        if(value > p.max_varue)
                        {
                            value = p.max_varue;
                            // 負数制限は無し
                        }
                    }

                }
            }


            data.parameters[code].value = value;
        }

        public string GetName(string code)
        {
            BookData.Data d = null;
            if (data.parameters.TryGetValue(code, out d))
            {
                return d.name;
            }
            return string.Empty;
        }


        public string GetCodeByName(string name)
        {
            // Returns the code of the first entry found with that name in dictionary order, or an
            // empty string if none matches.
            foreach (var p in data.parameters.Values)
            {
                if(p.name == name)
                {
                    return p.code;
                }
            }
            return string.Empty;
        }


        public BookChoiceChoices.BookParameterValue[] GetPostParameterForChoice()
        {
            var param = new List<BookChoiceChoices.BookParameterValue>();
            if(data != null && data.parameters != null)
            {
                foreach (var p in data.parameters.Values)
                {
                    // Entries with id 0 are not sent.
                    if (p.id == 0)
                    {
                        continue;
                    }
                    param.Add(new BookChoiceChoices.BookParameterValue()
                    {
                        id = p.id,
                        value = p.value
                    });
                }
            }

            return param.ToArray();
        }

        public BookEndChapter.BookParameter[] GetPostParameter()
        {
            var param = new List<BookEndChapter.BookParameter>();
            foreach (var p in data.parameters.Values)
            {
                // Entries with id 0 are not sent, as in GetPostParameterForChoice.
                if (p.id == 0)
                {
                    continue;
                }
                param.Add(new BookEndChapter.BookParameter()
                {
                    id = p.id,
                    value = p.value
                });
            }

            return param.ToArray();
        }

        /// <summary>
        /// Book values are converted by the book data itself.
        /// </summary>
        public BookEndChapter.BookValue[] GetPostBookValue()
        {
            return data.ToBookValue();
        }


    }
}
