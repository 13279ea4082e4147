// Part of the stand-in game server: the catalogue (Data/catalogue.json) and the server's in-memory state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class Cost { public int item_id; public int count; }
    public sealed class GetItem { public int id; public int count; }
    public sealed class Target { public int target_id; }
    public sealed class Genre { public int id; public string name = ""; public int asc_order; }

    public sealed class Book
    {
        public int id, genre_id, asc_order, is_display = 1, new_flag, skin = 1, max_chapter, next_book_id, previous_book_id;
        public string name = "", image = "", thumbnail = "";
        public List<Cost> clear_item = new List<Cost>();
        public JArray publisher = new JArray();
    }

    public sealed class ChoiceWord { public int id, number; public string text = ""; public List<Cost> cost = new List<Cost>(); }
    public sealed class Choice { public int id, number; public List<ChoiceWord> choice_word = new List<ChoiceWord>(); }

    public sealed class Chapter
    {
        public int id, book_id, order, chapter_version = 1, sns_id, review, enquete;
        public string code = "", summary = "", sns_url = "";
        public List<Cost> cost = new List<Cost>();
        public JArray signboard = new JArray();
        public List<Choice> choice = new List<Choice>();
    }

    public sealed class BookParameter { public int id, book_id, type, max_varue, initial; public string code = "", name = "", image = ""; }
    public sealed class GameParameter { public int id, initial; public string code = "", name = ""; }
    public sealed class Trophy { public int id, book_id, chapter_order; public string code = "", title = "", message = "", on_image = "", off_image = ""; }

    public sealed class Quest
    {
        public int id, asc_order, type, max_value = 1;   // type: 1 item used, 2 chapter read, 3 book finished, 4 share
        public string text = "";
        public List<Target> target = new List<Target>();
        public List<Cost> item = new List<Cost>();       // rewards
    }

    public sealed class ShopItem
    {
        public int id, asc_order, price, is_display = 1;
        public string product_id = "", image = "";
        public List<Cost> cost = new List<Cost>();
        public List<GetItem> get_item = new List<GetItem>();
    }
    public sealed class ShopType { public int id; public List<ShopItem> shop_item = new List<ShopItem>(); }
    public sealed class Shop
    {
        public List<ShopType> shop_type = new List<ShopType>();
        public JArray banner = new JArray();
        public int cost_point = 100, gain_count = 10;
    }

    public sealed class Tutorial { public int type; public JArray text = new JArray(); }   // text: [{page, title, message}]

    public sealed class ItemBalance { public int id; public int free_count; public int paid_count; }
    public sealed class KeyRecovery { public int seconds; public int max; }
    public sealed class IdValue { public int id; public int value; }

    public sealed class HomeExtras
    {
        public JArray banner = new JArray();   // [{id (= book id), asc_order, image}]
        public JArray pr = new JArray(), recommend = new JArray(), other = new JArray(), enquete = new JArray(), sns = new JArray();
        public string boost_release = "2000-01-01 00:00:00 +00:00", boost_close = "2000-01-01 00:00:00 +00:00";
    }

    public sealed class Catalogue
    {
        public string asset_version = "1";
        public List<ItemBalance> initial_items = new List<ItemBalance>();
        public KeyRecovery key_recovery => new KeyRecovery { seconds = server_status.Last(s => s.id == 1).value, max = server_status.Last(s => s.id == 2).value };   // server_status ids 1, 2 as the client reads them
        public List<IdValue> server_status = new List<IdValue>();
        public JArray server_messages = new JArray();
        public List<string> ng_words = new List<string>();
        public List<Genre> genres = new List<Genre>();
        public List<Book> books = new List<Book>();
        public List<Chapter> chapters = new List<Chapter>();
        public List<BookParameter> book_parameters = new List<BookParameter>();
        public List<GameParameter> game_parameters = new List<GameParameter>();
        public List<Trophy> trophies = new List<Trophy>();
        public JArray sns_messages = new JArray();
        public List<Quest> quests = new List<Quest>();
        public Shop shop = new Shop();
        public HomeExtras home = new HomeExtras();
        public JArray first_genre = new JArray();   // [{genre_name, image, book_id, chapter_id}]
        public List<string> extra_images = new List<string>();
        public List<Tutorial> tutorials = new List<Tutorial>();

        public Book FindBook(int id) => books.FirstOrDefault(b => b.id == id);
        public Chapter FindChapter(int id) => chapters.FirstOrDefault(c => c.id == id);
        public IEnumerable<Chapter> ChaptersOf(int bookId) => chapters.Where(c => c.book_id == bookId).OrderBy(c => c.order);
        public ShopItem FindShopItem(int id) => shop.shop_type.SelectMany(t => t.shop_item).FirstOrDefault(i => i.id == id);
    }

    public sealed class User
    {
        public int Id;
        public string AuthCode = "", TermId = "", SessionId, TrackerName = "", CountryCode = "", DeviceToken = "", LastTransition = "";
        public int PlatformId;
        public DateTime Created, FirstLogin, LastLogin, KeyRecoveredAt;
        public Dictionary<int, ItemBalance> Items = new Dictionary<int, ItemBalance>();
        public Dictionary<int, int> Configs = new Dictionary<int, int>();
        public HashSet<int> OpenedChapters = new HashSet<int>();
        public HashSet<int> StartedChapters = new HashSet<int>();
        public HashSet<int> ReadChapters = new HashSet<int>();
        public HashSet<int> SelectedBooks = new HashSet<int>();
        public HashSet<int> ClearedBooks = new HashSet<int>();
        public HashSet<int> PaidChoiceWords = new HashSet<int>();
        public HashSet<string> Trophies = new HashSet<string>();
        public List<int> Bookshelf = new List<int>();             // newest first
        public string TakeoverCode;                               // type 1 (password) code
        public string FacebookId;                                 // type 2 code
        public Dictionary<int, Dictionary<int, int>> BookParameters = new Dictionary<int, Dictionary<int, int>>();      // book -> parameter id -> value
        public Dictionary<int, Dictionary<string, string>> BookValues = new Dictionary<int, Dictionary<string, string>>(); // book -> key -> value
        public Dictionary<int, int> GameParameters = new Dictionary<int, int>();
        public Dictionary<int, int> QuestProgress = new Dictionary<int, int>();
        public HashSet<int> QuestsNoticed = new HashSet<int>();
        public HashSet<int> Tutorials = new HashSet<int>();
        public bool GenreSelected;
        public int Points;   // offer-wall points

        public ItemBalance Item(int id)
        {
            if (!Items.TryGetValue(id, out var b)) Items[id] = b = new ItemBalance { id = id };
            return b;
        }
        public int Count(int id) => Item(id).free_count + Item(id).paid_count;
        public int ChapterStatus(int chapterId) => ReadChapters.Contains(chapterId) ? 2 : StartedChapters.Contains(chapterId) ? 1 : 0;
    }

    public sealed class State
    {
        public readonly object Sync = new object();
        public Catalogue Catalogue;
        public bool Maintenance;
        public bool ForceUpdate;
        public bool AssetsDown;       // the CDN answers 503 (tests)
        public TimeSpan TimeOffset;   // tests may move the server clock
        public Dictionary<int, User> Users = new Dictionary<int, User>();
        public HashSet<string> Transactions = new HashSet<string>();
        int nextUserId = 1;

        public State(Catalogue catalogue) { Catalogue = catalogue; }

        public DateTime Now => DateTime.Now + TimeOffset;
        public User GetUser(int id) { lock (Sync) return Users.TryGetValue(id, out var u) ? u : null; }
        public User FindUser(string authCode, string termId)
        {
            lock (Sync) return Users.Values.FirstOrDefault(u => u.AuthCode == authCode && u.TermId == termId && authCode != "");
        }
        public void AddPoints(int userId, int points) { lock (Sync) GetUser(userId).Points += points; }

        public User CreateUser(string authCode, string termId)
        {
            lock (Sync)
            {
                var now = Now;
                var u = new User { Id = nextUserId++, AuthCode = authCode, TermId = termId, Created = now, FirstLogin = now, LastLogin = now, KeyRecoveredAt = now };
                foreach (var i in Catalogue.initial_items) u.Items[i.id] = new ItemBalance { id = i.id, free_count = i.free_count, paid_count = i.paid_count };
                for (int id = 1; id <= 4; id++) u.Item(id);
                u.Configs[1] = 1; u.Configs[2] = 0; u.Configs[3] = 1; u.Configs[4] = 0;
                Users[u.Id] = u;
                return u;
            }
        }

        // Free keys come back one per key_recovery.seconds up to key_recovery.max; returns the time keys are full again.
        public DateTime RecoverKeys(User u)
        {
            var kr = Catalogue.key_recovery; var now = Now; var keys = u.Item(1);
            if (kr.seconds <= 0 || keys.free_count >= kr.max) { u.KeyRecoveredAt = now; return now; }
            int recovered = (int)Math.Min(kr.max - keys.free_count, (now - u.KeyRecoveredAt).TotalSeconds / kr.seconds);
            keys.free_count += recovered;
            u.KeyRecoveredAt = keys.free_count >= kr.max ? now : u.KeyRecoveredAt.AddSeconds(recovered * (double)kr.seconds);
            return keys.free_count >= kr.max ? now : u.KeyRecoveredAt.AddSeconds((kr.max - keys.free_count) * (double)kr.seconds);
        }
    }
}
