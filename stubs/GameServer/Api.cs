// Part of the stand-in game server: one handler per ApiPath the client sends, computing each answer from the State.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    sealed class Refused : Exception { }

    sealed class Ctx
    {
        public JObject Post;
        public User User;
        public string Str(string k) { var t = Post[k]; return t == null || t.Type == JTokenType.Null ? "" : t.ToString(); }
        public int Int(string k)
        {
            var t = Post[k];
            if (t == null) return 0;
            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float) return (int)(double)t;
            if (t.Type == JTokenType.Boolean) return (bool)t ? 1 : 0;
            return int.TryParse(t.ToString(), out var v) ? v : 0;
        }
        public JArray Arr(string k) => Post[k] as JArray ?? new JArray();
        public static int Int(JToken t, string k) => t is JObject o ? new Ctx { Post = o }.Int(k) : 0;
    }

    sealed class Api
    {
        public const string StoreKey = "bok-standin-store";
        const string Alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        static readonly string[] PageNames = { "help", "payment_law", "transaction_law", "home", "terms", "privacy", "support" };

        readonly Server server;
        readonly Dictionary<string, (string tpl, bool session, Func<Ctx, object> run)> apis = new Dictionary<string, (string, bool, Func<Ctx, object>)>();
        State S => server.State;
        Catalogue C => S.Catalogue;

        public Api(Server server)
        {
            this.server = server;
            const string none = "{}", items = "{item:{list:[]}}";
            Add("system/getUrl", "{url:{list:[]},cdn:{version:''}}", false, GetUrl);
            Add("system/getServerStatus", "{status:{list:[]}}", true, c => new { status = new { list = C.server_status } });
            Add("system/ngWordCheck", "{ng_check:{is_ok:0}}", true, NgWordCheck);
            Add("log/logTransition", none, true, c => { c.User.LastTransition = c.Str("before") + " -> " + c.Str("after"); return null; });
            Add("info/getRecommends", "{book_list:{recommend:[]}}", true, c => new { book_list = new { recommend = C.home.recommend } });
            Add("info/getHomeData", "{quest:[],book_list:{genre:[],banner:[],banner_image:[],pr:[],my_bookshelf:[],recommend:[],other:[],enquete:[],sns:[]},boost:{release:'',close:''},check_data:{hash:''}}", true, HomeData);
            Add("info/getMetaData", "{book_meta:{genre:[],book:[],book_parameter:[],trophy:[],chapter:[],sns_message:[]},check_data:{hash:''}}", true, MetaData);
            Add("info/getNoticeQuest", "{clear_quest:[],quest:[],item:{list:[]}}", true, NoticeQuest);
            Add("user/connectPf", "{pf_user:{auth_code:'',term_id:''}}", false, ConnectPf);
            Add("user/create", none, false, CreateUser);
            Add("user/login", "{player:{is_created:0,is_genre_selected:0,id:0},user_config:{list:[]},item:{list:[]},tutorial:{list:[]},server_message:{list:[]},server_url:{list:[]},push:{list:[]},user:{create:''},session:{id:''}}", false, Login);
            Add("user/setConfig", none, true, c => { SetConfigs(c.User, c.Arr("user_config")); return null; });
            Add("user/setDeviceToken", none, true, c => { c.User.DeviceToken = c.Str("device_token"); return null; });
            Add("user/share", none, true, c => { Progress(c.User, 4, 0, 1); return null; });
            Add("user/endTutorial", none, true, c => { c.User.Tutorials.Add(c.Int("tutorial_type")); return null; });
            Add("user/createTakeoverCode", "{takeover:[]}", true, CreateTakeoverCode);
            Add("user/inputTakeoverCode", "{takeover_user:{id:0}}", true, InputTakeoverCode);
            Add("user/updateTakeoverCode", none, true, UpdateTakeoverCode);
            Add("user/getTakeoverCodeOther", "{takeover_status:{status:0},my_login:{first:'',last:''},other_login:{first:'',last:''}}", true, GetTakeoverCodeOther);
            Add("book/selectBook", none, true, c => { c.User.SelectedBooks.Add(Book(c.Int("book_id")).id); return null; });
            Add("book/setBookshelf", none, true, SetBookshelf);
            Add("book/deleteBookshelf", none, true, c => { c.User.Bookshelf.Remove(Book(c.Int("book_id")).id); return null; });
            Add("book/setGameParameter", none, true, SetGameParameter);
            Add("book/openChapter", items, true, OpenChapter);
            Add("book/startChapter", "{book_paramerer:[],game_parameter:[],book_value:[]}", true, StartChapter);
            Add("book/endChapter", items, true, EndChapter);
            Add("book/restartChapter", none, true, c => { RestartChapter(c.User, Chapter(c.Int("chapter_id"))); return null; });
            Add("book/restartBook", none, true, RestartBook);
            Add("book/choiceChoices", items, true, ChoiceChoices);
            Add("book/getFirstGenre", "{first_genre:{book_id:0,chapter_id:0,list:[]}}", true, FirstGenre);
            Add("book/getTrophy", none, true, GetTrophy);
            Add("shop/getList", "{shop:{shop_type:[],banner:[]},item:{list:[]},point:{point_count:0,cost_point:0,gain_count:0}}", true, ShopList);
            Add("shop/buy", items, true, ShopBuy);
            Add("shop/pointTrade", "{item:{list:[]},point:{point_count:0,cost_point:0,gain_count:0}}", true, PointTrade);
        }

        void Add(string path, string tpl, bool session, Func<Ctx, object> run) => apis[path] = (tpl, session, run);
        public bool Has(string path) => apis.ContainsKey(path);

        public JObject Handle(string path, JObject post)
        {
            var (tpl, session, run) = apis[path];
            var res = new JObject { ["api_status"] = null, ["server_time"] = null, ["store_url"] = null };   // envelope first
            res.Merge(JObject.Parse(tpl));
            int status = 1;
            lock (S.Sync)
            {
                var now = S.Now; var full = now;
                var c = new Ctx { Post = post };
                if (S.Maintenance) status = 3;
                else if (S.ForceUpdate) status = 4;
                else
                {
                    if (session)
                    {
                        c.User = S.GetUser(c.Int("player_id"));
                        if (c.User == null || string.IsNullOrEmpty(c.User.SessionId) || c.User.SessionId != c.Str("session_id")) status = 2;
                        else S.RecoverKeys(c.User);
                    }
                    if (status == 1)
                    {
                        try
                        {
                            var r = run(c);
                            if (r != null) res.Merge(r as JObject ?? JObject.FromObject(r), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                        }
                        catch (Refused) { status = 2; }
                    }
                    if (c.User != null) full = S.RecoverKeys(c.User);
                }
                var store = new JArray();
                if (status == 4) { store.Add(new JObject { ["platform_id"] = 1, ["url"] = server.BaseUrl + "pages/store" }); store.Add(new JObject { ["platform_id"] = 2, ["url"] = server.BaseUrl + "pages/store" }); }
                res["api_status"] = new JObject { ["api_status"] = status };
                res["server_time"] = new JObject { ["base_time"] = Time(now), ["full_time"] = Time(full) };
                res["store_url"] = new JObject { ["list"] = store };
            }
            return res;
        }

        // ---- helpers
        static string Time(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture);
        static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
        static string RandomText(int n, string alphabet = "0123456789abcdef") => RandomNumberGenerator.GetString(alphabet, n);
        Book Book(int id) => C.FindBook(id) ?? throw new Refused();
        Chapter Chapter(int id) => C.FindChapter(id) ?? throw new Refused();
        static bool IsFree(Chapter ch) => ch.cost.All(x => x.count <= 0);

        static object Items(User u) => new { list = u.Items.Values.OrderBy(i => i.id).Select(i => new { i.id, i.paid_count, i.free_count }) };
        static bool CanPay(User u, IEnumerable<Cost> costs) => costs.GroupBy(x => x.item_id).All(g => u.Count(g.Key) >= g.Sum(x => x.count));

        void Pay(User u, IEnumerable<Cost> costs)   // free first, then paid
        {
            if (!CanPay(u, costs)) throw new Refused();
            foreach (var x in costs.Where(x => x.count > 0))
            {
                var b = u.Item(x.item_id);
                int fromFree = Math.Min(b.free_count, x.count);
                b.free_count -= fromFree; b.paid_count -= x.count - fromFree;
                Progress(u, 1, x.item_id, x.count);
            }
        }

        static void Grant(User u, IEnumerable<(int id, int count)> items, bool paid)
        {
            foreach (var (id, count) in items)
                if (paid) u.Item(id).paid_count += count; else u.Item(id).free_count += count;
        }

        int QuestValue(User u, Quest q) => Math.Min(q.max_value, u.QuestProgress.TryGetValue(q.id, out var v) ? v : 0);

        void Progress(User u, int type, int target, int amount)
        {
            foreach (var q in C.quests.Where(q => q.type == type && (q.target.Count == 0 || q.target.Any(t => t.target_id == target))))
                u.QuestProgress[q.id] = Math.Min(q.max_value, QuestValue(u, q) + amount);
        }

        object Quests(User u) => C.quests.OrderBy(q => q.asc_order).Select(q => new
        {
            q.id, q.asc_order, q.text, close = Time(S.Now.Date.AddDays(7)), q.max_value, value = QuestValue(u, q), q.type, q.target, q.item,
        });

        static void SetConfigs(User u, JArray list) { foreach (var t in list) u.Configs[Ctx.Int(t, "id")] = Ctx.Int(t, "value"); }

        static void SaveBookParameters(User u, int bookId, JArray list)
        {
            if (!u.BookParameters.TryGetValue(bookId, out var d)) u.BookParameters[bookId] = d = new Dictionary<int, int>();
            foreach (var t in list) d[Ctx.Int(t, "id")] = Ctx.Int(t, "value");
        }

        // ---- system / info
        object GetUrl(Ctx c) => new
        {
            url = new { list = new[] { new { id = 1, url = server.BaseUrl }, new { id = 2, url = server.BaseUrl + "assets/" } } },
            cdn = new { version = C.asset_version },
        };

        object NgWordCheck(Ctx c)
        {
            string word = c.Str("word");
            return new { ng_check = new { is_ok = C.ng_words.Any(w => w != "" && word.Contains(w, StringComparison.OrdinalIgnoreCase)) ? 0 : 1 } };
        }

        object HomeData(Ctx c)
        {
            var u = c.User; var h = C.home;
            var content = JObject.FromObject(new
            {
                quest = Quests(u),
                book_list = new
                {
                    genre = C.genres.OrderBy(g => g.asc_order).Select(g => new
                    {
                        g.id, g.asc_order,
                        book = C.books.Where(b => b.genre_id == g.id).OrderBy(b => b.asc_order).Select(b => new
                        {
                            b.id, b.is_display, b.asc_order,
                            chapter = C.ChaptersOf(b.id).Select(ch => new
                            {
                                ch.id, ch.code, ch.order, status = u.ChapterStatus(ch.id), boost_count = 0,
                                paid_flag = u.OpenedChapters.Contains(ch.id) ? 1 : 0, clear_flag = u.ReadChapters.Contains(ch.id) ? 1 : 0,
                                choice = ch.choice.Select(cc => new { cc.number, choice_word = cc.choice_word.Select(w => new { w.number, paid_flag = u.PaidChoiceWords.Contains(w.id) ? 1 : 0 }) }),
                            }),
                            my_bookshelf = u.Bookshelf.Contains(b.id) ? 1 : 0,
                            new_flag = b.new_flag == 1 && !u.SelectedBooks.Contains(b.id) ? 1 : 0,
                            trophy = C.trophies.Where(t => t.book_id == b.id).Select((t, i) => new { t.id, asc_order = i + 1, status = u.Trophies.Contains(t.code) ? 1 : 0 }),
                            publisher = b.publisher,
                        }),
                    }),
                    banner = h.banner.Select(b => new { id = Ctx.Int(b, "id"), asc_order = Ctx.Int(b, "asc_order") }),
                    banner_image = h.banner.Select(b => new { id = Ctx.Int(b, "id"), image = (string)b["image"] ?? "" }),
                    h.pr,
                    my_bookshelf = u.Bookshelf.Select((id, i) => new { id, asc_order = i + 1 }),
                    h.recommend, h.other, h.enquete, h.sns,
                },
                boost = new { release = h.boost_release, close = h.boost_close },
            });
            content["check_data"] = new JObject { ["hash"] = Md5(content.ToString(Formatting.None)) };
            return content;
        }

        object MetaData(Ctx c)
        {
            var content = JObject.FromObject(new
            {
                book_meta = new
                {
                    genre = C.genres.Select(g => new { g.id, g.name }),
                    book = C.books, book_parameter = C.book_parameters, trophy = C.trophies, chapter = C.chapters, sns_message = C.sns_messages,
                },
            });
            content["check_data"] = new JObject { ["hash"] = Md5(content.ToString(Formatting.None)) };
            return content;
        }

        object NoticeQuest(Ctx c)
        {
            var u = c.User;
            var cleared = C.quests.Where(q => QuestValue(u, q) >= q.max_value && !u.QuestsNoticed.Contains(q.id)).ToList();
            foreach (var q in cleared) { u.QuestsNoticed.Add(q.id); Grant(u, q.item.Select(x => (x.item_id, x.count)), false); }
            return new
            {
                clear_quest = cleared.Select(q => new { q.id, q.text, q.max_value, q.type, q.target, q.item }),
                quest = Quests(u), item = Items(u),
            };
        }

        // ---- user
        object ConnectPf(Ctx c)
        {
            string auth = c.Str("auth_code"), term = c.Str("term_id");
            if (auth == "" || term == "") { auth = RandomText(32); term = RandomText(16); }
            return new { pf_user = new { auth_code = auth, term_id = term } };
        }

        object CreateUser(Ctx c)
        {
            string auth = c.Str("auth_code"), term = c.Str("term_id");
            if (auth == "" || term == "") throw new Refused();
            if (S.FindUser(auth, term) == null) S.CreateUser(auth, term).PlatformId = c.Int("platform_id");
            return null;
        }

        object Login(Ctx c)
        {
            string auth = c.Str("auth_code"), term = c.Str("term_id");
            if (auth == "" || term == "") throw new Refused();
            var u = S.FindUser(auth, term);
            bool created = u == null;
            if (created) u = S.CreateUser(auth, term);
            c.User = u;
            u.SessionId = RandomText(32);
            u.LastLogin = S.Now;
            u.PlatformId = c.Int("platform_id"); u.TrackerName = c.Str("tracker_name"); u.CountryCode = c.Str("country_code");
            SetConfigs(u, c.Arr("config"));
            S.RecoverKeys(u);
            return new
            {
                player = new { is_created = created ? 1 : 0, is_genre_selected = u.GenreSelected || u.StartedChapters.Count > 0 ? 1 : 0, id = u.Id },
                user_config = new { list = u.Configs.OrderBy(kv => kv.Key).Select(kv => new { id = kv.Key, value = kv.Value }) },
                item = Items(u),
                tutorial = new { list = C.tutorials.Select(t => new { t.type, status = u.Tutorials.Contains(t.type) ? 1 : 0, t.text }) },
                server_message = new { list = C.server_messages },
                server_url = new { list = PageNames.Select((n, i) => new { type = i + 1, url = server.BaseUrl + "pages/" + n }) },
                push = new { list = new object[0] },
                user = new { create = Time(u.Created) },
                session = new { id = u.SessionId },
            };
        }

        User FindByCode(int type, string code)
        {
            if (code == "") return null;
            return type == 2 ? S.Users.Values.FirstOrDefault(x => x.FacebookId == code)
                             : S.Users.Values.FirstOrDefault(x => string.Equals(x.TakeoverCode, code, StringComparison.OrdinalIgnoreCase));
        }

        object CreateTakeoverCode(Ctx c)
        {
            string code;
            do code = RandomText(8, Alphabet); while (FindByCode(1, code) != null);
            c.User.TakeoverCode = code;
            return new { takeover = new[] { new { type = 1, code } } };
        }

        // The account named by the code moves to the calling device: it takes the caller's auth_code and the posted term_id;
        // the caller's own (new, empty) account is detached and both sessions end.
        object InputTakeoverCode(Ctx c)
        {
            var u = c.User; int type = c.Int("takeover_type");
            var owner = FindByCode(type, c.Str("takeover_code"));
            if (owner == null) return null;   // an unknown code: takeover_user.id 0, which the client reads as "wrong password"
            if (owner != u)
            {
                string term = c.Str("term_id");
                owner.AuthCode = u.AuthCode; owner.TermId = term != "" ? term : u.TermId;
                u.AuthCode = ""; u.TermId = ""; u.SessionId = null; owner.SessionId = null;
                if (type != 2) owner.TakeoverCode = null;
            }
            SetConfigs(owner, c.Arr("user_config"));
            return new { takeover_user = new { id = owner.Id } };
        }

        object UpdateTakeoverCode(Ctx c)
        {
            var u = c.User; string code = c.Str("takeover_code");
            if (code == "") throw new Refused();
            if (c.Int("takeover_type") == 2)
            {
                foreach (var x in S.Users.Values.Where(x => x.FacebookId == code)) x.FacebookId = null;
                u.FacebookId = code;
            }
            else
            {
                var owner = FindByCode(1, code);
                if (owner != null && owner != u) throw new Refused();
                u.TakeoverCode = code;
            }
            return null;
        }

        object GetTakeoverCodeOther(Ctx c)
        {
            var u = c.User; var owner = FindByCode(c.Int("takeover_type"), c.Str("takeover_code"));
            return new
            {
                takeover_status = new { status = owner == null ? 0 : owner == u ? 1 : 2 },
                my_login = new { first = Time(u.FirstLogin), last = Time(u.LastLogin) },
                other_login = owner == null ? new { first = "", last = "" } : new { first = Time(owner.FirstLogin), last = Time(owner.LastLogin) },
            };
        }

        // ---- book
        object SetBookshelf(Ctx c)
        {
            int id = Book(c.Int("book_id")).id;
            c.User.Bookshelf.Remove(id); c.User.Bookshelf.Insert(0, id);
            return null;
        }

        object SetGameParameter(Ctx c)
        {
            var p = C.game_parameters.FirstOrDefault(x => x.id == c.Int("game_parameter_id")) ?? throw new Refused();
            c.User.GameParameters[p.id] = c.Int("value");
            return null;
        }

        object OpenChapter(Ctx c)
        {
            var u = c.User; var ch = Chapter(c.Int("chapter_id"));
            if (!u.OpenedChapters.Contains(ch.id) && !IsFree(ch)) Pay(u, ch.cost);
            u.OpenedChapters.Add(ch.id);
            return new { item = Items(u) };
        }

        object StartChapter(Ctx c)
        {
            var u = c.User; var ch = Chapter(c.Int("chapter_id"));
            if (!IsFree(ch) && !u.OpenedChapters.Contains(ch.id)) throw new Refused();
            u.StartedChapters.Add(ch.id);
            u.GenreSelected = true;
            if (!u.Bookshelf.Contains(ch.book_id)) u.Bookshelf.Insert(0, ch.book_id);   // as the client adds it to its my-bookshelf
            u.BookParameters.TryGetValue(ch.book_id, out var saved);
            u.BookValues.TryGetValue(ch.book_id, out var values);
            return new
            {
                book_paramerer = C.book_parameters.Where(p => p.book_id == ch.book_id).Select(p => new
                { p.id, p.code, p.name, value = saved != null && saved.TryGetValue(p.id, out var v) ? v : p.initial }),
                game_parameter = C.game_parameters.Select(p => new
                { p.id, p.code, p.name, value = u.GameParameters.TryGetValue(p.id, out var v) ? v : p.initial }),
                book_value = (values ?? new Dictionary<string, string>()).Select(kv => new { key = kv.Key, value = kv.Value }),
            };
        }

        object FirstGenre(Ctx c)   // book_id/chapter_id: the guest data's chapter to go on with, an opened or started one not read yet (0 when none)
        {
            var u = c.User; var ch = C.chapters.FirstOrDefault(x => (u.OpenedChapters.Contains(x.id) || u.StartedChapters.Contains(x.id)) && !u.ReadChapters.Contains(x.id));
            return new { first_genre = new { book_id = ch?.book_id ?? 0, chapter_id = ch?.id ?? 0, list = C.first_genre } };
        }

        object EndChapter(Ctx c)
        {
            var u = c.User; var ch = Chapter(c.Int("chapter_id"));
            if (!IsFree(ch) && !u.OpenedChapters.Contains(ch.id)) throw new Refused();
            if (c.Post["book_parameter"] is JArray ps) SaveBookParameters(u, ch.book_id, ps);
            if (c.Post["book_value"] is JArray vs)
                u.BookValues[ch.book_id] = vs.OfType<JObject>().GroupBy(v => (string)v["key"] ?? "").ToDictionary(g => g.Key, g => g.Last()["value"]?.ToString() ?? "");
            u.StartedChapters.Add(ch.id);
            if (u.ReadChapters.Add(ch.id)) Progress(u, 2, ch.id, 1);
            if (C.ChaptersOf(ch.book_id).All(x => u.ReadChapters.Contains(x.id)) && u.ClearedBooks.Add(ch.book_id))
            {
                Grant(u, C.FindBook(ch.book_id)?.clear_item.Select(x => (x.item_id, x.count)) ?? Enumerable.Empty<(int, int)>(), false);
                Progress(u, 3, ch.book_id, 1);
            }
            return new { item = Items(u) };
        }

        static void RestartChapter(User u, Chapter ch)
        {
            u.StartedChapters.Remove(ch.id); u.ReadChapters.Remove(ch.id);
            if (ch.cost.Any(x => x.item_id == 1 && x.count > 0)) u.OpenedChapters.Remove(ch.id);   // key chapters are opened (paid) again
        }

        object RestartBook(Ctx c)
        {
            var u = c.User; var b = Book(c.Int("book_id"));
            foreach (var ch in C.ChaptersOf(b.id)) RestartChapter(u, ch);
            u.BookParameters.Remove(b.id); u.BookValues.Remove(b.id);
            return null;
        }

        object ChoiceChoices(Ctx c)
        {
            var u = c.User; var ch = Chapter(c.Int("chapter_id"));
            var word = ch.choice.FirstOrDefault(x => x.number == c.Int("choice_number"))?.choice_word.FirstOrDefault(w => w.number == c.Int("choice_word_number"))
                       ?? throw new Refused();
            if (!u.PaidChoiceWords.Contains(word.id) && word.cost.Any(x => x.count > 0)) Pay(u, word.cost);
            u.PaidChoiceWords.Add(word.id);
            if (c.Post["book_parameter"] is JArray ps) SaveBookParameters(u, ch.book_id, ps);
            return new { item = Items(u) };
        }

        object GetTrophy(Ctx c)
        {
            string code = c.Str("code");
            var t = C.trophies.FirstOrDefault(x => x.code == code) ?? throw new Refused();
            c.User.Trophies.Add(t.code);
            return null;
        }

        // ---- shop
        object Point(User u) => new { point_count = u.Points, C.shop.cost_point, C.shop.gain_count };

        object ShopList(Ctx c) => new { shop = new { C.shop.shop_type, C.shop.banner }, item = Items(c.User), point = Point(c.User) };

        public static string Sign(string receipt) =>
            Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(StoreKey), Encoding.UTF8.GetBytes(receipt))).ToLowerInvariant();

        object ShopBuy(Ctx c)
        {
            var u = c.User; var it = C.FindShopItem(c.Int("shop_item_id")) ?? throw new Refused();
            var get = it.get_item.Select(x => (x.id, x.count));
            if (it.product_id != "")
            {
                string receipt = c.Str("receipt"), post = c.Str("product_id"), tx = c.Str("transaction_id");
                JObject r = null;
                try { r = JsonConvert.DeserializeObject<JObject>(receipt, Server.JsonIn); } catch (JsonException) { }
                if (r == null || (string)r["product_id"] != it.product_id || (post != "" && post != it.product_id)) throw new Refused();
                if (r["paid"]?.Type != JTokenType.Boolean || !(bool)r["paid"]) throw new Refused();
                if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(Sign(receipt)), Encoding.ASCII.GetBytes(c.Str("signature")))) throw new Refused();
                string rtx = (string)r["transaction_id"] ?? "";
                if (rtx == "" || (tx != "" && tx != rtx) || S.Transactions.Contains(rtx)) throw new Refused();
                S.Transactions.Add(rtx);
                Grant(u, get, true);
            }
            else if (it.cost.Any(x => x.count > 0)) { Pay(u, it.cost); Grant(u, get, false); }
            else throw new Refused();
            return new { item = Items(u) };
        }

        object PointTrade(Ctx c)
        {
            var u = c.User;
            if (C.shop.cost_point <= 0 || u.Points < C.shop.cost_point) throw new Refused();
            u.Points -= C.shop.cost_point;
            u.Item(2).free_count += C.shop.gain_count;
            return new { item = Items(u), point = Point(u) };
        }
    }
}
