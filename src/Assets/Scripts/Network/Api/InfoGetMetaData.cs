/*
 * Describes the request and response of the info/getMetaData call and turns the response into
 * lookups over book metadata. The request carries only a hash, and JsonUtility turns post_data
 * into JSON and builds a new response_data from the reply. ResponseData wraps BookMeta with null
 * guards. BookMeta searches its arrays of genres, books, parameters, trophies, chapters and SNS
 * messages by id, code or owner id. Chapter and Cost answer per-chapter questions about
 * signboards, choices and key or diamond costs, and Book checks the previous book's completion
 * against the home data cache.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Network.Api
{
    public class InfoGetMetaData : Base
    {
        public PostData post_data = new PostData();

        public ResponseData response_data = new ResponseData();


        public override string ApiPath { get { return "info/getMetaData"; } }

        public override PostBase Post { get { return this.post_data; } }

        public override ResponseBase Response { get { return this.response_data; } }

        /// <summary>
        /// JsonUtility writes public fields only, so the body holds the hash plus whatever public
        /// fields PostBase declares.
        /// </summary>
        public override string PostToJson()
        {
            return JsonUtility.ToJson(this.post_data);
        }

        public override void PostFromJson(string json)
        {
            // Assigns a new object rather than filling the old one, so a reference to the previous
            // post_data taken earlier no longer sees later data.
            this.post_data = JsonUtility.FromJson<PostData>(json);
        }

        public override void ResponseFromJson(string json)
        {
            // Same replacement as PostFromJson: response_data is a fresh object after each parse,
            // and the getters below read from that object.
            this.response_data = JsonUtility.FromJson<ResponseData>(json);
        }

        #region REQUEST

        [Serializable]
        public class PostData : PostBase
        {
            /// <summary>
            /// The hash the caller sends. The reply carries its own hash in check_data, which
            /// GetCheckDataHash reads.
            /// </summary>
            public string hash;
        }

        #endregion

        #region RESPONSE

        [Serializable]
        public class ResponseData : ResponseBase
        {
            /// <summary>
            /// JsonUtility fills fields by name, so these field names must match the keys in the
            /// server JSON; renaming one leaves it at its default.
            /// </summary>
            public BookMeta book_meta = new BookMeta();
            public CheckData check_data = new CheckData();

            /// <summary>
            /// Only a missing check_data maps to the empty string; when check_data exists, its hash
            /// field is returned as it is.
            /// </summary>
            public string GetCheckDataHash()
            {
                if (this.check_data == null)
                {
                    return string.Empty;
                }

                return this.check_data.hash;
            }

            public Genre GetGenre(int genre_id)
            {
                // Every getter below follows this pattern: a missing book_meta gives null, or
                // false for IsExistBookMeta; otherwise the lookup goes to BookMeta. A null result
                // can mean either no metadata or no match.
                if (this.book_meta == null) { return null; }

                return this.book_meta.GetGenre(genre_id);
            }

            public Book GetBook(int book_id)
            {
                if (this.book_meta == null) { return null; }

                return this.book_meta.GetBook(book_id);
            }

            public bool IsExistBookMeta(int book_id)
            {
                if (this.book_meta == null) { return false; }

                // True only when book_meta.book holds an entry with this id.
                var book = this.book_meta.GetBook(book_id);

                return book != null;
            }

            public Chapter GetChapter(int chapter_id)
            {
                if (this.book_meta == null) { return null; }

                return this.book_meta.GetChapter(chapter_id);
            }

            public BookParameter GetBookParameterFromParameterId(int parameter_id)
            {
                if (this.book_meta == null) { return null; }

                return this.book_meta.GetBookParameterFromParameterId(parameter_id);
            }

            public BookParameter GetBookParameterFromParameterCode(string code)
            {
                if (this.book_meta == null) { return null; }

                return this.book_meta.GetBookParameterFromParameterCode(code);
            }

            public BookParameter[] GetBookParameterFromBookId(int book_id)
            {
                // The two empty cases differ: null when there is no metadata or no parameter
                // array, and an empty array when parameters exist but none belong to this book.
                if (this.book_meta == null) { return null; }

                return this.book_meta.GetBookParametersFromBookId(book_id);
            }

            public Trophy GetTrophyFromTrophyId(int trophy_id)
            {
                if (this.book_meta == null) { return null; }

                return this.book_meta.GetTrophyFromTrophyId(trophy_id);
            }

            public Trophy GetTrophyFromTrophyCode(string code)
            {
                if (this.book_meta == null) { return null; }

                return this.book_meta.GetTrophyFromTrophyCode(code);
            }

            public Trophy[] GetTrophyFromBookId(int book_id)
            {
                if (this.book_meta == null) { return null; }

                return this.book_meta.GetTrophysFromBookId(book_id);
            }

            /// <summary>
            /// 引数(chapter_order) : ChapterではなくchapterMetaのorderで指定
            /// chapter_order -1 で最後のエピソードトロフィーを取得する仕様
            /// </summary>
            public Trophy[] GetTrophyFromChapterOrder(int chapter_order)
            {
                // The -1 case needs no branch here, because BookMeta filters on equality and
                // returns the trophies whose chapter_order is stored as -1.
                if (this.book_meta == null) { return null; }

                return this.book_meta.GetTrophyFromChapterOrder(chapter_order);
            }

            public SnsMessage GetSnsMessage(int sns_message_id)
            {
                if (this.book_meta == null) { return null; }

                return this.book_meta.GetSnsMessage(sns_message_id);
            }

            public bool IsLastChapter(int bookId, int chapterId)
            {
                // The book and the chapter are looked up separately by id, and either one missing
                // gives false.
                var book = this.GetBook(bookId);
                var chapter = this.GetChapter(chapterId);

                if (book == null || chapter == null) {
                    return false;
                }

                // The chapter's order is compared with the book's max_chapter. For example,
                // max_chapter 12 with order 12 gives true, and order 11 gives false.
                return book.max_chapter == chapter.order;
            }
        }

        /// <summary>
        /// Each lookup is a linear scan over one array. A null array gives null, and when ids or
        /// codes repeat, the first match wins.
        /// </summary>
        [Serializable]
        public class BookMeta
        {
            public Genre[] genre;
            public Book[] book;
            public BookParameter[] book_parameter;
            public Trophy[] trophy;
            public Chapter[] chapter;
            public SnsMessage[] sns_message;

            public Genre GetGenre(int genre_id)
            {
                if (this.genre == null) { return null; }

                // FirstOrDefault gives null when no element matches, so "not found" and "no array"
                // look the same to callers.
                return this.genre.FirstOrDefault(a => a.id == genre_id);
            }

            public Book GetBook(int book_id)
            {
                if (this.book == null) { return null; }

                return this.book.FirstOrDefault(a => a.id == book_id);
            }

            public BookParameter GetBookParameterFromParameterId(int parameter_id)
            {
                if (this.book_parameter == null) { return null; }

                return this.book_parameter.FirstOrDefault(a => a.id == parameter_id);
            }

            public BookParameter GetBookParameterFromParameterCode(string code)
            {
                if (this.book_parameter == null) { return null; }

                return this.book_parameter.FirstOrDefault(a => a.code == code);
            }

            public BookParameter[] GetBookParametersFromBookId(int book_id)
            {
                if (this.book_parameter == null) { return null; }

                // Where plus ToArray yields an empty array, not null, when the book has no
                // parameters.
                return this.book_parameter.Where(a => a.book_id == book_id).ToArray();
            }

            public Trophy GetTrophyFromTrophyId(int trophy_id)
            {
                if (this.trophy == null) { return null; }

                return this.trophy.FirstOrDefault(a => a.id == trophy_id);
            }

            public Trophy GetTrophyFromTrophyCode(string code)
            {
                if (this.trophy == null) { return null; }

                return this.trophy.FirstOrDefault(a => a.code == code);
            }

            public Trophy[] GetTrophysFromBookId(int book_id)
            {
                if (this.trophy == null) { return null; }

                return this.trophy.Where(a => a.book_id == book_id).ToArray();
            }

            /// <summary>
            /// 引数(chapter_order) : ChapterではなくchapterMetaのorderで指定
            /// chapter_order -1 で最後のエピソードトロフィーを取得する仕様
            /// </summary>
            public Trophy[] GetTrophyFromChapterOrder(int chapter_order)
            {
                if (this.trophy == null) { return null; }

                // A plain equality filter on chapter_order. It matches only the stored value, so
                // -1 finds only trophies saved with -1.
                return this.trophy.Where(a => a.chapter_order == chapter_order).ToArray();
            }

            public Chapter GetChapter(int chapter_id)
            {
                if (this.chapter == null) { return null; }

                return this.chapter.FirstOrDefault(a => a.id == chapter_id);
            }

            public SnsMessage GetSnsMessage(int sns_id)
            {
                if (this.sns_message == null) { return null; }

                return this.sns_message.FirstOrDefault(a => a.id == sns_id);
            }
        }

        [Serializable]
        public class Book
        {
            public int id;
            public string name;
            public string image;
            public string thumbnail;
            public int max_chapter;
            //json未定義
            public ClearItem[] clear_item;

            public int next_book_id;
            public int previous_book_id;
		    public int skin; // 小説のスキン

            /// <summary>
            /// Returns true when there is no previous book (id 0 or below) or when the home cache
            /// has no such book. Only a previous book found in the cache is checked with
            /// IsComplete. For example, previous_book_id 0 gives true at once.
            /// </summary>
            public bool IsPrevBookAlreadyRead()
            {
                //前の本が無し
                if (this.previous_book_id <= 0)
                {
                    return true;
                }

                // The answer comes from InGamePollingManager.HomeDataChache, not from this
                // metadata, so it reflects whatever home data was last stored there.
                var book = InGamePollingManager.HomeDataChache.GetBook(this.previous_book_id);
                if (book == null)
                {
                    //前の本に開放されてない
                    return true;
                }

                return book.IsComplete();
            }
        }

        [Serializable]
        public class Chapter
        {
            public int id;
            public string code;
            public int order;
            public Signboard[] signboard;

            //ここから新仕様
            public Cost[] cost;
            public string summary;
            public int sns_id;
            public string sns_url;
            public int review;
            public int enquete;
            //↓は仕様変更予兆
            public int chapter_version;
            public Choice[] choice;

            /// <summary>
            /// Searches by code. A chapter without signboards gives null, the same as no match.
            /// </summary>
            public Signboard GetSignboard(string code)
            {
                if (this.signboard == null) { return null; }
				
                return this.signboard.FirstOrDefault(a => a.code == code);
            }

            public Choice GetChoiceFromId(int choice_id)
            {
                if (this.choice == null) { return null; }
				
                return this.choice.FirstOrDefault(a => a.id == choice_id);
            }

            /// <summary>
            /// Matches on number, the choice's position, while GetChoiceFromId matches on id; the
            /// two values need not be equal.
            /// </summary>
            public Choice GetChoiceFromNumber(int choiceNumber)
            {
                if (this.choice == null) { return null; }
				
                return this.choice.FirstOrDefault(a => a.number == choiceNumber);
            }

            /// <summary>
            /// True when any cost entry is the key item. A chapter whose costs hold both items is
            /// reported as key by IsKey and as diamond by IsDia.
            /// </summary>
            public bool IsKey()
            {
                if (this.cost == null) { return false; }
                if (this.cost.Length <= 0) { return false; }
                return this.cost.Any(a => a.IsKey());
            }

            public bool IsDia()
            {
                if (this.cost == null) { return false; }
                if (this.cost.Length <= 0) { return false; }
                return this.cost.Any(a => a.IsDiamond());
            }

            /// <summary>
            /// Adds count over all key entries. For example, costs {Key,2}, {Diamond,50}, {Key,1}
            /// give 3, and a null cost array gives 0.
            /// </summary>
            public int GetKeyCostCount()
            {
                if (this.cost == null) { return 0; }

                var count = 0;
                foreach (var cost in this.cost)
                {
                    if (cost.IsKey())
                    {
                        count += cost.count;
                    }
                }

                return count;
            }

            /// <summary>
            /// Same sum as GetKeyCostCount but for diamond entries, so the costs above give 50.
            /// </summary>
            public int GetDiaCostCount()
            {
                if (this.cost == null) { return 0; }

                var count = 0;
                foreach (var cost in this.cost)
                {
                    if (cost.IsDiamond())
                    {
                        count += cost.count;
                    }
                }

                return count;
            }

            public ChoiceWord GetChoiceWord(int choiceNumber, int choiceWordNumber)
            {
                if (this.choice == null) { return null; }

                // A two-step lookup: first the choice by number, then within its choice_word array
                // the word by number. Array.Find returns null when nothing matches.
                var choice = Array.Find(this.choice, a => a.number == choiceNumber);

                if (choice == null)
                {
                    return null;
                }

                return Array.Find(choice.choice_word, a => a.number == choiceWordNumber);
            }
        }

        [Serializable]
        public class Cost
        {
            //ItemIdの辞書参照:Network/ItemDef.cs
            public int item_id;
            public int count;

            public bool IsKey()
            {
                // item_id is a raw int from JSON, so it is compared with the enum cast to int.
                return this.item_id == (int)ItemId.Key;
            }

            public bool IsDiamond()
            {
                return this.item_id == (int)ItemId.Diamond;
            }
        }

        [Serializable]
        public class Genre
        {
            public int id;
            public string name;
        }

        [Serializable]
        public class ClearItem
        {
            //ItemIdの辞書参照:Network/ItemDef.cs
            public int item_id;

            public int count;
        }

        [Serializable]
        public class BookParameter
        {
            public int id;
            public string code;
            public int book_id;
            public string name;
            public int type; //パラメータ、属性指定用
            public int max_varue;
            public string image;
        }


        [Serializable]
        public class Trophy
        {
            public int id;
            public string code;
            public int book_id;
            public int chapter_order; //サーバー（MySQL）の範囲指定には使えない引数名の為 chapter_no ではなく chapter_order
            public string title;
            public string message;
            public string on_image; // 約束アイテム全て持っている時に表示する画像パス
            public string off_image; // 約束アイテム全て持ってない時に表示する画像パス
        }

        [Serializable]
        public class Signboard
        {
            public int id;
            public string code;
            public int order;
            public string message;
        }


        [Serializable]
        public class Choice
        {
            public int id;
            //サーバーの範囲指定には使えない引数名の為 select_no ではなく number
            public int number;
            //選択肢テキスト（紐付け）
            public ChoiceWord[] choice_word;
        }

        [Serializable]
        public class ChoiceWord
        {
            public int id;
            //サーバーの範囲指定には使えない引数名の為 select_no ではなく number
            public int number;
            public string text;
            //新仕様に対応した引数名（Unity側の呼び方以外はコストに統一）
            public Cost[] cost;
        }

        [Serializable]
        public class SnsMessage
        {
            public int id;
            public string title;
            public string message;
        }

        /// <summary>
        /// Holds the hash that the reply returns, read through ResponseData.GetCheckDataHash.
        /// </summary>
        [Serializable]
        public class CheckData
        {
            public string hash;
        }

        #endregion
    }
}
