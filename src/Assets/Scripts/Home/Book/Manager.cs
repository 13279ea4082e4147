/*
 * Lazily created singleton that sends the book and chapter requests: start, restart from the
 * beginning, and open. Each request first asks Network.Manager whether a request of the same API
 * type is already queued, and does nothing if one is. Otherwise it fills post_data and sends.
 * Start and open are iterators that yield on Send, so they do nothing until a caller iterates
 * them, for example with StartCoroutine. The two restart methods send at once and return without
 * waiting, and they also read local chapter data to post the word ids the player has chosen.
 */
using System.Linq;

namespace Home.Book
{
    public class Manager
    {
        /// <summary>
        /// Created on the first read of Instance and kept for the rest of the run; the private
        /// constructor stops other code from making a second instance.
        /// </summary>
        private static Manager _instance = null;

        /// <summary>
        /// インスタンスへのアクセサ
        /// </summary>
        public static Manager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Manager();
                }

                return _instance;
            }
        }

        private Manager()
        {
        }

        /// <summary>
        /// 章を開始するためのリクエストを実行します
        /// </summary>
        public System.Collections.IEnumerator RequestStartChapter(int chapter_id, System.Action on_finished = null)
        {
            // 開始系APIがすでにあったら開かない
            if (Network.Manager.ExistQueue<Network.Api.BookStartChapter>())
            {
                // When the request is skipped here, on_finished is never called, so a caller
                // waiting on it will not be resumed.
                yield break;
            }

            Network.Api.BookStartChapter api = new Network.Api.BookStartChapter();
            api.post_data.chapter_id = chapter_id;
            api.IsDisplayModalIfFailed = true;

            // The response r is ignored; the callback only signals that the request has finished.
            api.OnRequestFinish = (r) =>
            {
                if (on_finished != null)
                {
                    on_finished();
                }
            };

            yield return api.Send();
        }

        /// <summary>
        /// 章を最初からはじめるためのリクエストを実行します
        /// </summary>
        public void RequestRestartChapter(int chapter_id, System.Action on_finished = null)
        {
            // 開始系APIがすでにあったら開かない
            if (Network.Manager.ExistQueue<Network.Api.BookRestartChapter>())
            {
                return;
            }

            // 現在選択しているwordIdを取得
            string chapter_code = string.Empty;
            // The chapter code is looked up in the metadata cache by chapter_id; with no cache or
            // no matching chapter it stays empty and no word ids are posted.
            if (Network.InGamePollingManager.BookMetaChache != null)
            {
                Network.Api.InfoGetMetaData.Chapter chapter = Network.InGamePollingManager.BookMetaChache.GetChapter(chapter_id);

                if (chapter != null)
                {
                    chapter_code = chapter.code;
                }
            }

            System.Collections.Generic.List<int> word_ids = null;
            if (!string.IsNullOrEmpty(chapter_code))
            {
                Adv.Data.Chapter.Manager mgr = new Adv.Data.Chapter.Manager();
                // If Load fails, word_ids stays null and choice_word_ids is left unset rather than
                // sent empty.
                if (mgr.Load(chapter_code))
                {
                    word_ids = mgr.ChoicedWordIds;
                }
            }

            Network.Api.BookRestartChapter api = new Network.Api.BookRestartChapter();
            api.post_data.chapter_id = chapter_id;

            if(word_ids != null)
            {
                // Ids are posted as one comma-separated string, so the list [3, 7, 12] becomes
                // "3,7,12"; an empty list gives an empty string.
                api.post_data.choice_word_ids = string.Join(",", word_ids.Select(a => a.ToString()).ToArray());
            }


            api.OnRequestFinish = (r) =>
            {
                if (on_finished != null)
                {
                    on_finished();
                }
            };

            // Send is not awaited, so this method returns before the response arrives and
            // on_finished runs later from OnRequestFinish.
            api.Send();
        }

        /// <summary>
        /// 本を最初からはじめるためのリクエストを実行します
        /// </summary>
        public void RequestRestartBook(int book_id, System.Action on_finished = null)
        {
            // 開始系APIがすでにあったら開かない
            if (Network.Manager.ExistQueue<Network.Api.BookRestartBook>())
            {
                return;
            }

            // 現在選択しているwordIdを取得
            string chapter_code = string.Empty;
            // Unlike the chapter restart, the chapter used here is the book's current chapter,
            // taken from the home data cache by book_id.
            if (Network.InGamePollingManager.HomeDataChache != null)
            {
                Network.Api.InfoGetHomeData.Book book = Network.InGamePollingManager.HomeDataChache.GetBook(book_id);
                Network.Api.InfoGetHomeData.Chapter chapter = book.GetCurrentChapter();
                if (chapter != null)
                {
                    chapter_code = chapter.code;
                }
            }

            System.Collections.Generic.List<int> word_ids = null;
            if (!string.IsNullOrEmpty(chapter_code))
            {
                Adv.Data.Chapter.Manager mgr = new Adv.Data.Chapter.Manager();
                if (mgr.Load(chapter_code))
                {
                    word_ids = mgr.ChoicedWordIds;
                }
            }

            Network.Api.BookRestartBook api = new Network.Api.BookRestartBook();
            api.post_data.book_id = book_id;
            if (word_ids != null)
            {
                api.post_data.choice_word_ids = string.Join(",", word_ids.Select(a => a.ToString()).ToArray());
            }

            api.OnRequestFinish = (r) =>
            {
                if (on_finished != null)
                {
                    on_finished();
                }
            };

            api.Send();
        }

        /// <summary>
        /// 章を開くためのリクエストを実行します
        /// </summary>
        /// <param name="chapter_id"></param>
        public System.Collections.IEnumerator RequestOpenChapter(int chapter_id)
        {
            // 開始系APIがすでにあったら開かない
            if (Network.Manager.ExistQueue<Network.Api.BookOpenChapter>())
            {
                yield break;
            }

            Network.Api.BookOpenChapter api = new Network.Api.BookOpenChapter();
            api.post_data.chapter_id = chapter_id;
            api.IsDisplayModalIfFailed = true;

            // No completion callback is set, so a caller knows the request has finished only when
            // this iterator ends.
            yield return api.Send();
        }
    }
}
