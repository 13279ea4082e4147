/*
 * Builds the request and holds the response of the "info/getHomeData" API call. The post body
 * carries a push_id and a hash, and Unity's JsonUtility turns it into and out of JSON. The
 * response holds quests, a book list grouped by genre, a boost window and a check hash.
 * ResponseFromJson replaces response_data as a whole, and the query helpers then walk the genre →
 * book → chapter tree to find books, owning books, trophies per chapter and open quests. Several
 * helpers read InGamePollingManager's BookMetaChache and HomeDataChache, so their answers depend
 * on those caches being filled first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Network.Api {
    /// <summary>
    /// Plugs into Base through the ApiPath, Post and Response overrides, which expose the current
    /// post_data and response_data objects.
    /// </summary>
    public class InfoGetHomeData : Base {
        #region ApiPath
        public override string ApiPath { get { return "info/getHomeData"; } }
        #endregion

        #region PostData
        /// <summary>
        /// Created up front so Post never returns null before PostFromJson runs; PostFromJson swaps
        /// in a new object rather than filling this one.
        /// </summary>
        public PostData post_data = new PostData();
        public override PostBase Post { get { return post_data; } }
        [Serializable]
        public class PostData : PostBase {
            public int push_id;
            public string hash;
        }
        /// <summary>
        /// JsonUtility writes only the public serialized fields of PostData, here push_id and hash
        /// plus whatever PostBase contributes.
        /// </summary>
        public override string PostToJson() { return JsonUtility.ToJson(post_data); }
        public override void PostFromJson(string json) { post_data = JsonUtility.FromJson<PostData>(json); }
        #endregion

        #region ResponseData
        /// <summary>
        /// Created up front so Response is usable before any JSON arrives; ResponseFromJson
        /// replaces the instance, so keep no stale reference to the old one.
        /// </summary>
        public ResponseData response_data = new ResponseData();
        public override ResponseBase Response { get { return response_data; } }
        public override void ResponseFromJson(string json) { response_data = JsonUtility.FromJson<ResponseData>(json); }
        [Serializable]
        public class ResponseData : ResponseBase {
            /// <summary>
            /// Quest has no initializer, so it stays null until a response assigns it;
            /// GetUnAchievedQusetList checks for that case.
            /// </summary>
            public Quest[] quest;
            public BookList book_list = new BookList();
            public Boost boost = new Boost();
            public CheckData check_data = new CheckData();

            /// <summary>
            /// Returns an empty string, not null, when check_data is missing, so callers can
            /// compare the result directly.
            /// </summary>
            public string GetCheckDataHash() {

                if (null == this.check_data)
                    return string.Empty;

                return this.check_data.hash;

            }

            #region Book
            /// <summary>
            /// Runs a linear search over every genre and then every book inside it, in array order,
            /// and returns the first book whose id matches; it returns null if nothing matches or
            /// the list is missing.
            /// </summary>
            public Book GetBook(int book_id) {

                if (null == this.book_list)
                {
                    return null;
                }

                if (null == this.book_list.genre)
                {
                    return null;
                }

                // Null genres and genres without a book array are skipped so that one gap does not
                // stop the search.
                foreach (var genre in this.book_list.genre)
                {
                    if (null == genre)
                        continue;


                    if (null == genre.book)
                        continue;


                    foreach (var book in genre.book)
                    {
                        if (null == book)
                            return null;

                        if (book.id == book_id)
                            return book;
                    }
                }

                return null;

            }

            /// <summary>
            /// Does the same genre-by-genre walk as GetBook but answers only whether any genre
            /// holds a book with the id.
            /// </summary>
            public bool IsExistBook(int book_id) {

                if (null == this.book_list)
                {
                    return false;
                }

                if (null == this.book_list.genre)
                {
                    return false;
                }

                foreach (var genre in this.book_list.genre)
                {
                    if (null == genre)
                        continue;


                    if (null == genre.book)
                        continue;

                    var has_book = genre.book.Any(a => a.id == book_id);

                    if (has_book)
                        return true;
                }

                return false;

            }

            /// <summary>
            /// Maps each chapter order of the book to the meta trophies that share that
            /// chapter_order. For example, chapters with orders 1 and 2 and meta trophies tagged 1,
            /// 1, 2 give {1: two trophies, 2: one trophy}.
            /// </summary>
            public Dictionary<int, InfoGetMetaData.Trophy[]> GetTrophyDictionaryFromChapter(int book_id)
            {

                // まずMETAから全チャプターのトロフィーを取る
                var all_trophyList = InGamePollingManager.BookMetaChache.GetTrophyFromBookId(book_id);

                // チャプターのデータを元に
                // ループで回しながら、チャプターIDなどを取り出しつつ、トロフィーを代入する
                var result = new Dictionary<int, InfoGetMetaData.Trophy[]>();

                // Looks up the book through InGamePollingManager.HomeDataChache, not through this
                // instance's book_list, so the keys come from that cache's chapters.
                var book = InGamePollingManager.HomeDataChache.GetBook(book_id);
                // When the book or its chapters are missing, the caller gets an empty dictionary,
                // not null.
                if (book == null || book.chapter == null)
                    return result;

                foreach (var chapter in book.chapter)
                {


                    var order = chapter.order;

                    // Assigning by index means a repeated order overwrites the earlier entry
                    // instead of throwing, as Add would.
                    result[order] = all_trophyList.Where(a => a.chapter_order == order).ToArray();

                }
                


                return result;
            }

            #endregion

            #region Quest
            /// <summary>
            /// Returns null when quest is null but an empty list when every quest is filtered out,
            /// so callers must handle both.
            /// </summary>
            public List<Quest> GetUnAchievedQusetList() {

                if (null == this.quest)
                    return null;


                var result = new List<Quest>();

                // A quest counts as achieved once value reaches max_value, so value 3 with
                // max_value 3 is dropped and value 2 is kept. A quest also drops out when its
                // parsed close time is at or before GameTimer.Now.
                foreach (var quest in this.quest) {

                    if (null == quest)
                        continue;

                    // 達成済みは除外
                    if (quest.value >= quest.max_value)
                        continue;

                    // 期間外は除外
                    if (quest.Close <= GameTimer.Now)
                        continue;

                    result.Add(quest);
                }

                return result;
            }
            #endregion

            /// <summary>
            /// Returns the id of the first book, in genre and then book order, whose chapter array
            /// contains chapterId, and -1 when none does or the book list is missing.
            /// </summary>
            public int GetBookIdByChapterId(int chapterId)
            {
                if (this.book_list != null && this.book_list.genre != null)
                {
                    foreach(var genre in this.book_list.genre)
                    {
                        if (genre == null || genre.book == null)
                            continue;

                        foreach(var book in genre.book)
                        {
                            if (book ==  null || book.chapter == null)
                                continue;

                            var hasChapter = book.chapter.Any(c => c.id == chapterId);
                            
                            if (hasChapter)
                                return book.id;
                        }
                    }
                }

                return -1;
            }


            // シナリオを持っていないチャプターをリストから削除する
            public void UpdateChaptersByExistingChapterScript()
            {
                if (this.book_list == null)
                    return;

                if (this.book_list.genre == null)
                    return;

                foreach (var genre in this.book_list.genre) 
                {
                    if (genre == null || genre.book == null)
                        continue;
                    
                    foreach (var book in genre.book)
                    {
                        if (book == null || book.chapter == null)
                            continue;

                        var dirty_list = new List<int>();


                        foreach (var chapter in book.chapter)
                        {
                            if (chapter == null)
                                continue;
                            // A chapter counts as missing its script when its asset bundle lists
                            // no asset names; see IsExistScriptChapterData.
                            if (!chapter.IsExistScriptChapterData())
                                dirty_list.Add(chapter.id);
                        }

                        // Filtering by id removes every chapter that shares a listed id, and the
                        // book keeps a new, shorter array.
                        book.chapter = book.chapter.Where(a => !dirty_list.Contains(a.id)).ToArray();
                    }
                }
            }
        }
        #endregion

        #region BookList
        [Serializable]
        public class BookList {
            public Genre[] genre;
            public Banner[] banner;
            public BannerImage[] banner_image;
            public Pr[] pr;
            public MyBookshelf[] my_bookshelf;
            public Recommend[] recommend;
            public Other[] other;
            public Enquete[] enquete;
            public Sns[] sns;

            /// <summary>
            /// Puts book_id at the front of the shelf with asc_order 1 and shifts the others down
            /// by one. Example: A:1, B:2, C:3, then append B. RemoveMyBookshelf turns the shelf
            /// into A:1, C:2, and the result is B:1, A:2, C:3.
            /// </summary>
            public void AppendMyBookshelf(int book_id) {
                var newBookshelf = new List<MyBookshelf>();

                if (null == this.my_bookshelf)
                {
                    newBookshelf.Add(new MyBookshelf { id = book_id, asc_order = 1 });
                }
                else
                {
                    // Removing first keeps an already shelved book from appearing twice and closes
                    // the gap its removal leaves in asc_order.
                    this.RemoveMyBookshelf(book_id);
                    newBookshelf.Add(new MyBookshelf { id = book_id, asc_order = 1 });

                    // OrderBy is deferred, so AddRange enumerates it again after the increments;
                    // every entry rose by one, so the order does not change.
                    var orderedBookshelf = this.my_bookshelf.OrderBy ( (MyBookshelf bookshelf) => { return bookshelf.asc_order; });

                    // MyBookshelf is a class, so these increments change the same objects that end
                    // up in the new array.
                    foreach (var a in orderedBookshelf) a.asc_order++;

                    newBookshelf.AddRange(orderedBookshelf);
                }

                this.my_bookshelf = newBookshelf.ToArray();
                // Raises the manager's flag after every change to my_bookshelf; RemoveMyBookshelf
                // does the same.
                InGamePollingManager.IsHomeChacheUpdated = true;
            }

            /// <summary>
            /// Does nothing when the shelf is missing or book_id is not on it.
            /// </summary>
            public void RemoveMyBookshelf(int book_id) {
                
                if (null == this.my_bookshelf)
                {
                    return;
                }

                var index = Array.FindIndex(this.my_bookshelf, (MyBookshelf bookshelf) => { return bookshelf.id == book_id; });
                if (index < 0)
                {
                    return;
                }

                // Lowers asc_order only for entries stored after the removed one. This matches
                // their sort order only while the array is kept in ascending asc_order, as
                // AppendMyBookshelf writes it.
                for (int i = index + 1; i < this.my_bookshelf.Length; i++) {
                    this.my_bookshelf [i].asc_order--;
                }

                // Drops every entry with this id, in case the same book appears more than once.
                this.my_bookshelf = this.my_bookshelf.Where (a => a.id != book_id).ToArray();
                InGamePollingManager.IsHomeChacheUpdated = true;
            }


            /// <summary>
            /// Matches the enum value, cast to int, against Sns.id, and returns an empty string
            /// when there is no list or no match.
            /// </summary>
            public string GetSnsUrl(SnsId sns_id) {
                if (null == this.sns)
                    return string.Empty;

                if (this.sns.Length <= 0)
                    return string.Empty;

                var sns = this.sns.FirstOrDefault(a => a.id == (int)sns_id);

                return (null == sns)
                    ? string.Empty
                    : sns.url;
            }

            /// <summary>
            /// Banner images are keyed by book id; null entries are skipped, and an empty string
            /// means no image.
            /// </summary>
            public string GetBannerImageUrl(int book_id) {
                if (null == this.banner_image)
                    return string.Empty;

                if (this.banner_image.Count() <= 0)
                    return string.Empty;

                var banner_image = this.banner_image.FirstOrDefault(a => (null != a) && (a.id == book_id));

                return (null == banner_image)
                    ? string.Empty
                    : banner_image.image;
            }
        }

        [Serializable]
        public class Genre {
            public int id;
            public int asc_order;
            public Book[] book;

            /// <summary>
            /// A genre is shown only if at least one of its books has is_display equal to 1.
            /// </summary>
            public bool IsDisplay() {
                if (null == this.book)
                    return false;

                if (this.book.Length <= 0)
                    return false;

                return this.book.Any(a => a.is_display == 1);
            }
        }

        [Serializable]
        public class Book {
            public int id;
            public int is_display;
            public int asc_order;
            public Chapter[] chapter;
            public int my_bookshelf;
            public int new_flag;
            public Trophy[] trophy;
            public Publisher[] publisher;

            public Chapter GetChapter(int chapter_id) {

                if (null == this.chapter)
                    return null;

                return this.chapter.FirstOrDefault(a => a.id == chapter_id);
            }

            public Trophy GetTrophy(int trophy_id) {
                if (null == this.trophy)
                    return null;

                return this.trophy.FirstOrDefault(a => a.id == trophy_id);
            }

            /// <summary>
            /// Picks the first chapter whose status is 0 (unread) or 1 (reading). For example,
            /// statuses 2, 2, 1, 0 give index 2. If every chapter is read, it falls back to the
            /// last index, so 2, 2, 2 also gives 2. A null or empty array gives 0.
            /// </summary>
            public int GetCurrentChapterIndex() {

                if (null == this.chapter)
                    return 0;

                if (this.chapter.Length <= 0)
                    return 0;


                var index = 0;
                var isExist = false;

                for (int i = 0; i < this.chapter.Length; i++) {
                    if (this.chapter [i].status == 0 || this.chapter [i].status == 1) {
                        index = i; // 小説最初から読み直すとき、２章以降が１章になるのを修正した。
                        isExist = true;
                        break;
                    }
                }

                if (isExist == false) {
                    index = this.chapter.Length - 1;
                }

                return index;
            }

            /// <summary>
            /// An empty chapter array makes GetCurrentChapterIndex return 0, so the length check
            /// below returns null instead of indexing past the end.
            /// </summary>
            public Chapter GetCurrentChapter() {
                if (null == this.chapter) 
                    return null;

                var current_chapter_index = this.GetCurrentChapterIndex();

                if (this.chapter.Length < current_chapter_index + 1)
                    return null;


                return this.chapter [current_chapter_index];
            }

            public bool IsMyBookshelf() {
                return this.my_bookshelf == 1;
            }

            public bool IsNew() {
                return this.new_flag == 1;
            }

            /// <summary>
            /// A book counts as fully released when its number of chapters equals max_chapter from
            /// the meta cache. A missing meta entry or chapter array gives false.
            /// </summary>
            public bool IsFullReleased() {

                if (null == this.chapter)
                    return false;


                var meta_book = InGamePollingManager.BookMetaChache.GetBook(this.id);

                if (null == meta_book)
                    return false;

                return (meta_book.max_chapter == this.chapter.Length);

            }

            public bool IsComingSoonBook() {
                // 最初から１章ある場合はComing Soonではない
                if (null == this.chapter)
                    return true;

                if (this.chapter.Length <= 0)
                    return true;

                return false;

            }

            /// <summary>
            /// Also returns true when the meta cache has no entry for this book. Example: 3
            /// chapters against a max_chapter of 5 gives true.
            /// </summary>
            public bool IsComingSoonChapter() {
                
                var meta_book = InGamePollingManager.BookMetaChache.GetBook(this.id);

                if (null == meta_book)
                    return true;

                if (this.chapter.Length < meta_book.max_chapter)
                    return true;

                return false;
            }

            /// <summary>
            /// True only when more chapters are still to come and every released chapter has status
            /// 2.
            /// </summary>
            public bool IsComingSoonCurrentChapter() {

                if (this.IsComingSoonChapter()) {

                    if (this.chapter.All(a => a.IsAlreadyRead()))
                        return true;

                }

                return false;
            }

            /// <summary>
            /// Adds the book-level case to IsComingSoonCurrentChapter. The empty-book check runs
            /// first, so the All check below only ever sees a non-empty chapter array.
            /// </summary>
            public bool IsComingSoon() {

                if (this.IsComingSoonBook())
                    return true;


                if (this.IsComingSoonChapter()) {
                
                    if (this.chapter.All(a => a.IsAlreadyRead()))
                        return true;
                }

                return false;
            }

            public bool IsBoost() {
                if (null == this.chapter)
                    return false;

                return this.chapter.Any(a => a.boost_count > 0);
            }

            /// <summary>
            /// An empty chapter array counts as incomplete, even though All would return true for
            /// it.
            /// </summary>
            public bool IsComplete() {
                if (null == this.chapter)
                    return false;

                if (this.chapter.Length <= 0)
                    return false;

                return this.chapter.All(a => a.IsAlreadyRead());
            }

            /// <summary>
            /// Unlike IsComplete, an empty chapter array returns true here, because All holds on an
            /// empty sequence.
            /// </summary>
            public bool IsUnreadAll() {
                if (null == this.chapter)
                    return false;

                return this.chapter.All(a => a.IsUnread());
            }

            public bool IsResume() {
                if (null == this.chapter)
                    return false;

                return this.chapter.Any(a => a.IsReading());
            }

            /// <summary>
            /// Marks every chapter as unread (status 0) in place and returns the same book so calls
            /// can be chained.
            /// </summary>
            public Book ResetAllChapter() {

                if (null == this.chapter)
                    return this;

                foreach (var item in this.chapter) {
                    item.status = 0;
                }

                return this;
            }

            /// <summary>
            /// Resets only the first chapter with the id; any later duplicates keep their status.
            /// </summary>
            public Book ResetChapter(int chapter_id) {

                if (null == this.chapter)
                    return this;

                foreach (var item in this.chapter) {
                    if (item.id == chapter_id) {
                        item.status = 0;
                        break;
                    }
                }
                
                return this;
            }
        }

        [Serializable]
        public class Chapter {
            public int id;
            public string code;
            public int order;
            public int status;
            public int boost_count;
            public int paid_flag;
            public int clear_flag;
            public Choice[] choice;

            public bool IsUnread() {
                return (this.status == 0);
            }

            public bool IsReading() {
                return (this.status == 1);
            }

            public bool IsAlreadyRead() {
                return (this.status == 2);
            }

            public bool IsBoost() {
                return (this.boost_count > 0);
            }

            public bool IsClear() {
                return (0 != this.clear_flag);
            }

            /// <summary>
            /// Array.Find returns null when no choice has the number.
            /// </summary>
            public Choice GetChoice(int choiceNumber) {
                return Array.Find(this.choice, (Choice a) => { return a.number == choiceNumber; });
            }


            // 指定した選択肢を有料で選択したかどうか
            public bool IsSelectPaid(int choiceNumber, int choiceWordNumber) {

                var choice = this.GetChoice(choiceNumber);
                if (null == choice) return false;


                var wordNumber = choice.GetChoiceWord(choiceWordNumber);
                if (null == wordNumber) return false;

                return (0 != wordNumber.paid_flag);

            }


            // 有料コードかどうか
            public bool IsPaid() {
                return (0 != this.paid_flag);
            }


            // シナリオのアセットバンドルがあるかどうか
            public bool IsExistScriptChapterData()
            {
                string bundleName = AssetBundles.Utility.GetScriptAssetBundleName(Adv.ScriptData.GetFileName(this.code));
                var assetbundle_assets = AssetBundles.Manager.GetAssetNames(bundleName);

                // A null result and an empty one both mean there is no script, and the chapter is
                // then removed by UpdateChaptersByExistingChapterScript.
                if (null == assetbundle_assets || (null != assetbundle_assets && assetbundle_assets.Length <= 0))
                {
                    return false;
                }

                return true;
            }
        }

        [Serializable]
        public class Choice {
            public int number;
            public ChoiceWord[] choice_word;

            /// <summary>
            /// Returns null when no ChoiceWord has the number, which IsSelectPaid treats as not
            /// paid.
            /// </summary>
            public ChoiceWord GetChoiceWord(int choiceWordNumber) {
                return Array.Find(this.choice_word, (ChoiceWord a) => { return a.number == choiceWordNumber; });
            }
        }

        [Serializable]
        public class MyBookshelf {
            public int id;
            public int asc_order;

            /// <summary>
            /// Compares only the id; asc_order plays no part.
            /// </summary>
            public bool Compare(int id) {
                return (this.id == id);
            }
        }

        [Serializable]
        public class ChoiceWord {
            public int number;
            public int paid_flag;
        }

        [Serializable]
        public class Trophy {
            public int id;
            public int asc_order;
            public int status;
        }

        [Serializable]
        public class Publisher {
            public string image;
            public string name;
        }

        [Serializable]
        public class Banner {
            public int id;
            public int asc_order;
        }

        [Serializable]
        public class BannerImage {
            public int id;
            public string image;
        }

        [Serializable]
        public class Pr {
            public int id;
            public int asc_order;
        }

        [Serializable]
        public class Recommend {
            public int id;
            public int asc_order;
        }

        [Serializable]
        public class Other {
            public int id;
            public string name;
            public int asc_order;
            public string image;
            public string thumbnail;
            public string url;
            public Publisher[] publisher;
            public string description;
        }

        [Serializable]
        public class Enquete {
            public int id;
            public string name;
            public int asc_order;
            public string url;
            public string image;
            public string thumbnail;
            public Publisher[] publisher;
            public string description;
        }

        [Serializable]
        public class Sns {
            public int id;
            public string url;
        }
        #endregion

        #region Quest
        [Serializable]
        public class Quest {
            public int id;
            public int asc_order;
            public string text;
            public string close;
            public int max_value;
            public int value;
            public int type;
            public Target[] target;
            public Item[] item;


            /// <summary>
            /// JsonUtility serializes fields, not properties, so the close string is what travels
            /// in JSON; this property parses it on each read with Base.StrToDateTime and writes it
            /// back on set.
            /// </summary>
            public DateTime Close {
                get { return Base.StrToDateTime(this.close); }
                set { this.close = Base.DateTimeToStr(value); }
            }
        }

        [Serializable]
        public class Target {
            public int target_id;
        }

        [Serializable]
        public class Item {
            public int item_id;
            public int count;
        }
        #endregion

        #region Boost
        [Serializable]
        public class Boost {
            public string release;
            public string close;

            public DateTime Release {
                get { return Base.StrToDateTime(this.release); }
                set { this.release = Base.DateTimeToStr(value); }
            }
            public DateTime Close {
                get { return Base.StrToDateTime(this.close); }
                set { this.close = Base.DateTimeToStr(value); }
            }
        }
        #endregion

        #region CheckData
        [Serializable]
        public class CheckData {
            public string hash;
        }
        #endregion
    }
}
