// Stand-in for the game's server and CDN: an HTTP server on 127.0.0.1 answering each API the game's NwCmd classes call.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace GameServer;

public class Server
{
	// These must match NwManager's constants: the RJ256 key and IV, and the hash key of the commands sent before the
	// device has an account.
	const string Rj256Key = "r8Fq2LwX7mZc4TnV9pKs1HdY6gBj3QeA";
	const string Rj256Iv = "Vt5nM0xR3cW8yJ2kP7hL4bZ9sD1fG6qE";
	const string FixedHashKey = "H2sK9vQ4mX7pL1cT";
	static readonly string[] FixedKeyApis = { "Entry", "GetVersions", "TransferTransfer" };
	/// <summary>The oldest client version accepted, also answered as the released one (start option --client-version).</summary>
	public int ClientVersion = 10032;

	// Fixed catalogue data. Item ids in ItemData's ranges: 1100 meat, 1200 gem meat, 1401 gem, 1600 equipment box,
	// 7000 and 7100 gacha tickets; the gacha box holds the equipment (10000-49999) of the master data. A gacha with a rarity
	// gives only the box's items of that rarity: the ticket gachas ☆4, as the guided equip asks of the first (a new player's guided draw).
	record Gacha(int Id, string Name, int MaxPull, int UseItemId, int Gem, int Medal, int Rarity = 0);
	static readonly Gacha[] Gachas = {
		new(1, "ジェムガチャ", 10, -1, 300, -1),
		new(2, "チケットガチャ", 10, 7000, 300, -1, 4),
		new(3, "メダルガチャ", 10, -1, -1, 100),
		new(4, "白銀のチケットガチャ", 10, 7100, 300, -1, 4),
	};
	static readonly int[] BoxCopies = { 6, 6, 4, 3, 2, 1 };	// copies of an item in the gacha box, by rarity 0-5
	static readonly int[] FallbackEquipment = { 10001, 10002, 20001, 30001, 40001 };	// while there is no master data
	static readonly object[][] ShopItems = {	// id, name, confirm text, item id, count, price in gems
		new object[] { 1, "冒険肉", "ジェムで冒険肉を1個買います", 1200, 1, 100 },
		new object[] { 2, "装備BOX拡張", "装備BOXを10枠広げます", 1600, 10, 100 },
	};
	static readonly object[][] GemProducts = {	// id, name, confirm text, gems, price in yen, product id
		new object[] { 1, "ジェム100個", "ジェム100個を120円で購入します", 100, 120, "gem_100" },
		new object[] { 2, "ジェム500個", "ジェム500個を500円で購入します", 500, 500, "gem_500" },
		new object[] { 3, "ジェム1200個", "ジェム1200個を1000円で購入します", 1200, 1000, "gem_1200" },
	};
	static readonly (int ItemId, int Count)[] LoginBonuses = { (1100, 1), (1401, 10), (1100, 2), (1401, 20), (7000, 1), (1100, 3), (1401, 50) };
	static readonly Dictionary<string, (int ItemId, int Count)[]> SerialCodes = new() {
		["SERIAL0000000001"] = new[] { (1401, 100) },
		["SERIAL0000000002"] = new[] { (7000, 1), (1100, 3) },
	};
	static readonly (int Id, string Title, string Time)[] News = {
		(1, "サービス開始のお知らせ", "2015/01/01 12:00:00"),
		(2, "メンテナンスのお知らせ", "2015/01/10 12:00:00"),
		(3, "ガチャ追加のお知らせ", "2015/01/20 12:00:00"),
	};
	static readonly string[] DailyQuests = { "B0013", "B0014", "B0015", "B0016" };
	const int InviteMax = 50;
	static readonly (int ItemId, int Count) InviteReward = (1401, 50);

	// NwCmdUserDataGet's "00".."45" in order: ":s" text, ":l" int list ("3_10_7"), ":a" text list (name[0], name[1]...),
	// else int. The same names are the form fields the update commands send.
	static readonly string[] UserLayout = ("chara_name:s level exp stamina equip_box_max gem orb medal medal_total meat_free meat_pay " +
		"g_cnt:l i_m_id:l i_u_id:l i_exp:l i_flag:l equip_sword_unq_id equip_shield_unq_id equip_armor_unq_id equip_helmet_unq_id " +
		"clr_qst:a opn_qst:a eqp_lib:a mnst_lib:l denwa:a o_flags:l t_flag t_prgrs t_seq t_fin:l clr_evt:l atk def crt guts weight " +
		"p_level p_weight medal_total_bonus_ids:l g_round n_game invited opt_bgm opt_se opt_push opt_eqp").Split(' ');
	static readonly Dictionary<string, int> Defaults = new() { ["level"] = 1, ["g_round"] = 1, ["opt_bgm"] = 1, ["opt_se"] = 1, ["opt_push"] = 1, ["opt_eqp"] = 1 };
	static readonly string[] P2Names = { "clr_qst", "opn_qst", "clr_evt" };
	static readonly string[] AllNames = UserLayout.Select(s => s.Split(':')[0]).Where(n => n != "gem").ToArray();
	static readonly string[] P1Names = AllNames.Except(P2Names).ToArray();
	static readonly string[] HoldingNames = "orb medal medal_total meat_free meat_pay g_cnt i_m_id i_u_id i_exp i_flag".Split(' ');
	static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public readonly State State = new();
	/// <summary>Where each command handled is logged with what was sent (the server started on its own: its console), or null.</summary>
	public Action<string> Log;
	public readonly Cdn Cdn;
	public string DataDir => Cdn.DataDir;
	public int Port { get; private set; }
	readonly Dictionary<string, Func<Req, object>> api;
	readonly Random random = new();
	HttpListener listener;

	public Server(string dataDir = null)
	{
		Cdn = new Cdn(dataDir ?? Cdn.FindDataDir());
		api = new() {
			["GetVersions"] = GetVersions, ["Entry"] = Entry, ["Login"] = Login, ["TransferTransfer"] = TransferTransfer,
			["UserDataGet"] = r => L(UserLayout.Select(s => Val(r.U, s))),
			["UserDataUpdate"] = r => Update(r, AllNames), ["MakeUserData"] = r => Update(r, AllNames),
			["UserDataUpdateV2P1"] = r => Update(r, P1Names), ["UserDataUpdateV2P2"] = r => Update(r, P2Names),
			["UseGem"] = UseGem, ["GachaGetList"] = r => L(Gachas.Select(g => D(g.Id, g.Name, g.MaxPull, g.UseItemId, g.Gem, g.Medal))),
			["GachaGetBoxList"] = r => L(BoxOf(r.U).Select(kv => D(kv.Key, kv.Value, Copies(kv.Key)))), ["GachaDo"] = GachaDo,
			["ShopGetlist"] = r => L(ShopItems.Select(x => L(x))), ["PurchaseGetlist"] = r => L(GemProducts.Select(x => L(x))),
			["PurchaseBuyGem"] = PurchaseBuyGem, ["Recovery"] = Recovery,
			["PresentBoxGetList"] = r => L(r.U.Presents.Select(p => D(p.Id, p.ItemId, p.Count, p.Title, p.Description, p.Date))),
			["PresentBoxGetItem"] = PresentBoxGetItem, ["LoginBonus"] = LoginBonus,
			["LimitedQuestGet"] = r => D(DailyQuests[(int)DateTime.Now.DayOfWeek % DailyQuests.Length]),
			["GetNews"] = r => L(News.OrderByDescending(n => n.Id).Select(n => D(n.Id, NewsUrl(r, n.Id), n.Title, n.Time))),
			["CheckNews"] = CheckNews, ["MedalGetItem"] = MedalGetItem, ["MedalGetTotalBonus"] = MedalGetTotalBonus,
			["Invite"] = Invite, ["SerialCodeCheckCampaign"] = r => D(r.U.SerialCode != null ? 2 : 0), ["SerialCodeInput"] = SerialCodeInput,
			["Ending"] = Ending, ["Inquiry"] = Inquiry, ["UpdatePushNotify"] = UpdatePushNotify,
		};
	}

	public void Start(int port)
	{
		Port = port;
		listener = new HttpListener();
		listener.Prefixes.Add($"http://127.0.0.1:{port}/");
		listener.Start();
		new Thread(Loop) { IsBackground = true, Name = "GameServer" }.Start();
	}

	public void Stop() => listener?.Close();

	/// <summary>A free TCP port on 127.0.0.1, for tests.</summary>
	public static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	void Loop()
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); }
			catch (Exception) { return; }	// Stop closes the listener
			try { lock (State) Handle(ctx); }
			catch (Exception e) { Console.Error.WriteLine(e); ctx.Response.StatusCode = 500; }
			finally { ctx.Response.Close(); }
		}
	}

	// POST /api/{Name}: the commands; GET /AssetBundle/{platform}/{folder}/{name}_{version}.unity3d: the CDN;
	// GET /web/{kind}, /web/information/{id} and /news/{id}: the pages the game's web views open.
	void Handle(HttpListenerContext ctx)
	{
		string[] parts = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
		Match bundle = Regex.Match(parts[^1], @"^(.+)_\d+\.unity3d$");
		byte[] body;
		if (parts[0] == "api" && parts.Length == 2)
		{
			body = Encoding.UTF8.GetBytes(Api(parts[1], new Req(ReadForm(ctx.Request), ctx.Request.Url.Authority)));
			ctx.Response.ContentType = "application/json; charset=utf-8";
		}
		else if (parts[0] == "AssetBundle" && parts.Length == 4 && bundle.Success)
		{
			body = Cdn.Bundle(parts[2], bundle.Groups[1].Value);
			ctx.Response.ContentType = "application/zip";
		}
		else if ((parts[0] == "web" || parts[0] == "news") && parts.Length <= 3)
		{
			body = Encoding.UTF8.GetBytes(Page(parts[0], parts.Length == 3 && parts[1] == "information" ? parts[2] : parts[1], ctx.Request.QueryString));
			ctx.Response.ContentType = "text/html; charset=utf-8";
		}
		else
		{
			ctx.Response.StatusCode = 404;
			return;
		}
		ctx.Response.ContentLength64 = body.Length;
		ctx.Response.OutputStream.Write(body);
	}

	static Dictionary<string, string> ReadForm(HttpListenerRequest request)
	{
		string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
		var form = new Dictionary<string, string>();
		foreach (string pair in (request.Url.Query.TrimStart('?') + "&" + text).Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			form[WebUtility.UrlDecode(eq < 0 ? pair : pair[..eq])] = eq < 0 ? "" : WebUtility.UrlDecode(pair[(eq + 1)..]);
		}
		return form;
	}

	/// <summary>An error answer: {"result": code} (NwCmdBase.Parse: 11 version, 100 login key, 101 hash, 103 invalid request, 1002 wrong password).</summary>
	record Err(int Result);

	string Api(string name, Req r)
	{
		object data;
		bool fixedKey = FixedKeyApis.Contains(name);
		if (State.Users.TryGetValue(r.Int("uid"), out User u) && u.Id2 == r.Int("uid2")) r.U = u;
		if (!api.TryGetValue(name, out var handler)) data = new Err(103);
		// The hash is checked for the fixed-key commands only: the others are keyed with the user_id3 the client holds,
		// which after Pop_WindowAccountInfoInput is a placeholder, not the one handed out.
		else if (fixedKey && r.Str("hash") != Hash(FixedHashKey, r)) data = new Err(101);
		else if (!fixedKey && name != "Login" && r.U == null) data = new Err(100);
		else data = handler(r);
		if (r.U != null && !fixedKey) r.U.Hashes.Add(r.Str("hash"));
		var answer = new Dictionary<string, object> { ["result"] = data is Err e ? e.Result : 0 };
		if (data is not Err) answer["data"] = data ?? new Dictionary<string, object>();
		string sent = string.Join(" ", r.F.Where(kv => kv.Key is not ("uid" or "uid2" or "cver" or "atime" or "hkeys" or "hash" or "pwd")).Select(kv => kv.Key + "=" + kv.Value));
		Log?.Invoke($"{name} user {r.Int("uid")} (result {answer["result"]}): {(sent.Length > 300 ? sent[..300] + "..." : sent)}");
		return JsonSerializer.Serialize(answer, Json);
	}

	// HMAC-SHA256 of "k=v&..." over the fields named in hkeys, values escaped as RFC 3986 (NwManager.Encode).
	static string Hash(string key, Req r)
	{
		string source = string.Join("&", r.Str("hkeys").Split(',').Select(k => k + "=" + Uri.EscapeDataString(r.Str(k))));
		return Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(source))).ToLowerInvariant();
	}

	public static string Rj256(string text, bool encrypt)
	{
		var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
		cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(Encoding.ASCII.GetBytes(Rj256Key)), Encoding.ASCII.GetBytes(Rj256Iv)));
		byte[] output = cipher.DoFinal(encrypt ? Encoding.UTF8.GetBytes(text) : Convert.FromBase64String(text));
		return encrypt ? Convert.ToBase64String(output) : Encoding.UTF8.GetString(output);
	}

	class Req
	{
		public readonly Dictionary<string, string> F;
		public readonly string Host;
		public User U;
		public Req(Dictionary<string, string> form, string host) { F = form; Host = host; }
		public string Str(string k) => F.TryGetValue(k, out string v) ? v : "";
		public int Int(string k) => int.TryParse(Str(k), out int v) ? v : 0;
		public string[] Strs(string k)
		{
			var list = new List<string>();
			for (int i = 0; F.TryGetValue($"{k}[{i}]", out string v); i++) list.Add(v);
			return list.ToArray();
		}
	}

	static List<int> Ints(string s) => s.Split('_', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();

	// Lists and "data" objects are keyed "00", "01", ... in order.
	static Dictionary<string, object> L<T>(IEnumerable<T> items)
	{
		var d = new Dictionary<string, object>();
		foreach (T x in items) d[d.Count.ToString("D2")] = x;
		return d;
	}

	static Dictionary<string, object> D(params object[] values) => L(values);

	static object Val(User u, string spec)
	{
		string[] p = spec.Split(':');
		if (p[0] == "gem") return u.Gem;
		u.Fields.TryGetValue(p[0], out object v);
		return (p.Length > 1 ? p[1] : "") switch {
			"s" => v as string ?? "",
			"l" => L(Ints(v as string ?? "")),
			"a" => L(v as string[] ?? Array.Empty<string>()),
			_ => int.TryParse(v as string, out int i) ? i : Defaults.GetValueOrDefault(p[0]),
		};
	}

	static void Append(User u, string name, IEnumerable<int> values) =>
		u.Fields[name] = string.Join("_", Ints(u.Fields.GetValueOrDefault(name) as string ?? "").Concat(values));

	void Give(User u, int itemId, int count, string title) => u.Presents.Add(new Present {
		Id = State.NextPresentId++, ItemId = itemId, Count = count, Title = title, Description = title,
		Date = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
	});

	// The saved-data fields a command sends, and the presents it hands over (pb_*: the client's reserved presents).
	object Update(Req r, string[] names)
	{
		foreach (string spec in UserLayout.Where(s => names.Contains(s.Split(':')[0])))
		{
			string name = spec.Split(':')[0];
			if (spec.EndsWith(":a")) r.U.Fields[name] = r.Strs(name);
			else if (r.F.ContainsKey(name)) r.U.Fields[name] = r.F[name];
		}
		List<int> ids = Ints(r.Str("pb_i_m_id")), counts = Ints(r.Str("pb_cnt"));
		string[] titles = r.Strs("pb_ttl"), texts = r.Strs("pb_dsc"), dates = r.Strs("pb_date");
		for (int i = 0; i < ids.Count; i++)
			r.U.Presents.Add(new Present {
				Id = State.NextPresentId++, ItemId = ids[i], Count = counts.ElementAtOrDefault(i), Title = titles.ElementAtOrDefault(i) ?? "",
				Description = texts.ElementAtOrDefault(i) ?? "", Date = dates.ElementAtOrDefault(i) ?? "",
			});
		r.U.TotalBonus.UnionWith(Ints(r.Str("medal_total_bonus_ids")));
		return null;
	}

	object GetVersions(Req r)
	{
		if (r.Int("cver") < ClientVersion) return new Err(11);
		return D(D(D("master_data", Cdn.MasterVersion())), ClientVersion);
	}

	object Entry(Req r)
	{
		if (r.Int("cver") < ClientVersion) return new Err(11);
		const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
		string id3;
		do id3 = RandomNumberGenerator.GetString(chars, 12); while (State.FindById3(id3) != null);
		var u = new User {
			Id = State.NextUserId++, Id2 = random.Next(100000, 1000000), Id3 = id3,
			Password = RandomNumberGenerator.GetString(chars + "abcdefghijkmnpqrstuvwxyz", 16),
		};
		State.Users[u.Id] = u;
		return D(u.Id, u.Id2, u.Id3, Rj256(u.Password, true));
	}

	object Login(Req r)
	{
		if (r.U == null) return D(101, 0, 0, 0);
		string password;
		try { password = Rj256(r.Str("pwd"), false); }
		catch (Exception) { password = null; }
		if (password != r.U.Password) return new Err(1002);
		return D(0, 0, r.U.InviteCount, r.U.Invited ? 1 : 0);
	}

	// The code is issued by the page /web/phone_change_code for the user shown there; it works once.
	object TransferTransfer(Req r)
	{
		User u = State.Users.GetValueOrDefault(int.TryParse(r.Str("old_user_id"), out int id) ? id : 0);
		if (u == null || u.TransferCode == null || u.TransferCode != r.Str("transfer_id")) return D(1);
		u.TransferCode = null;
		return D(0, u.Id, u.Id2, u.Id3, Rj256(u.Password, true));
	}

	object UseGem(Req r)
	{
		int use = r.Int("use_gem_count");
		if (use < 0 || use > r.U.Gem) return D(1);
		r.U.Gem -= use;
		return D(0, r.U.Gem);
	}

	int Copies(int itemId) => BoxCopies[Math.Clamp(Cdn.Items.GetValueOrDefault(itemId).Rarity, 0, BoxCopies.Length - 1)];

	Dictionary<int, int> BoxOf(User u)
	{
		if (u.Box != null) return u.Box;
		var ids = Cdn.Items.Keys.Where(id => id >= 10000 && id < 50000).OrderBy(id => id).ToList();
		return u.Box = (ids.Count > 0 ? ids : FallbackEquipment.ToList()).ToDictionary(id => id, Copies);
	}

	// Codes: 1 too few gems, 2 no such gacha, 3 a count it doesn't allow. Drawn items leave the box; when the items the
	// gacha gives are all drawn, they are refilled.
	object GachaDo(Req r)
	{
		User u = r.U;
		Gacha g = Gachas.FirstOrDefault(x => x.Id == r.Int("gacha_id"));
		int count = r.Int("count"), gem = r.Int("gem_count");
		if (g == null) return D(2);
		if (count < 1 || count > g.MaxPull) return D(3);
		if (gem < 0 || gem > u.Gem) return D(1);
		u.Gem -= gem;
		u.Fields["medal"] = r.Str("medal_count");
		u.Fields["g_cnt"] = r.Str("g_cnt");
		Dictionary<int, int> box = BoxOf(u);
		var gives = box.Keys.Where(id => g.Rarity == 0 || Cdn.Items.GetValueOrDefault(id).Rarity == g.Rarity).ToList();
		var drawn = new List<int>();
		for (int i = 0; i < count; i++)
		{
			if (gives.Sum(id => box[id]) == 0) foreach (int id in gives) box[id] = Copies(id);
			int pick = random.Next(gives.Sum(id => box[id]));
			int item = gives.First(id => (pick -= box[id]) < 0);
			box[item]--;
			drawn.Add(item);
		}
		int unq = r.Int("item_unq_id_offset");
		Append(u, "i_m_id", drawn);
		Append(u, "i_u_id", drawn.Select((_, i) => unq + i));
		Append(u, "i_exp", drawn.Select(_ => 0));
		Append(u, "i_flag", drawn.Select(_ => 0));
		return D(0, L(drawn), u.Gem, Val(u, "i_m_id:l"), Val(u, "i_u_id:l"), Val(u, "i_exp:l"), Val(u, "i_flag:l"));
	}

	/// <summary>Whether the store made this receipt of a paid purchase (the billing stand-in's, wired by the host); unset, none is paid.</summary>
	public Func<string, bool> IsPaidReceipt;

	// Gems only for a receipt (iOS receipt or Android signed data) the store made paid, of a known product; a receipt counts once.
	object PurchaseBuyGem(Req r)
	{
		string receipt = r.Str("receipt") + r.Str("signed_data");
		object[] product = GemProducts.FirstOrDefault(p => (string)p[5] == r.Str("product_id"));
		if (receipt == "" || product == null || IsPaidReceipt?.Invoke(receipt) != true) return D(r.U.Gem, 1);
		if (r.U.Receipts.Add(receipt)) r.U.Gem += (int)product[3];
		return D(r.U.Gem, 0);
	}

	// The holdings after a command whose answer was lost, known by the hash it was sent with.
	object Recovery(Req r)
	{
		if (!r.U.Hashes.Contains(r.Str("recover_hash"))) return D(1);
		return L(new object[] { 0 }.Concat("equip_box_max gem orb medal medal_total meat_free meat_pay g_cnt:l i_m_id:l i_u_id:l i_exp:l i_flag:l"
			.Split(' ').Select(s => Val(r.U, s))));
	}

	object PresentBoxGetItem(Req r)
	{
		List<int> ids = Ints(r.Str("b_id"));
		foreach (Present p in r.U.Presents.Where(p => ids.Contains(p.Id)).ToList())
		{
			r.U.Presents.Remove(p);
			if (p.ItemId >= 1400 && p.ItemId < 1500) r.U.Gem += p.Count;
		}
		Update(r, HoldingNames);
		return D(r.U.Gem);
	}

	// Once a day the next of the seven days' bonuses goes to the present box (status 1); after day 7 a new round starts.
	// Each day's mark as EquipIcon.ShowItem reads it: 0 received, 1 today's, 2 to come.
	object LoginBonus(Req r)
	{
		User u = r.U;
		int status = 0;
		if (u.BonusDate != DateTime.Today)
		{
			u.BonusDate = DateTime.Today;
			if (u.BonusDay == LoginBonuses.Length) { u.BonusDay = 0; u.BonusRound++; }
			var (item, count) = LoginBonuses[u.BonusDay++];
			Give(u, item, count, $"ログインボーナス {u.BonusDay}日目");
			status = 1;
		}
		return D(status, u.BonusRound, L(LoginBonuses.Select((b, i) => D(i < u.BonusDay - 1 ? 0 : i == u.BonusDay - 1 ? 1 : 2, b.ItemId, b.Count))));
	}

	static string NewsUrl(Req r, int id) => id.ToString();	// the page's parameter: WebViewManager.GetUrl(INFORMATION, it) opens /web/information/{id}

	// The newest news the client hasn't read (by the ids it sends), whether presents wait, and the newest id.
	object CheckNews(Req r)
	{
		List<int> read = Ints(r.Str("readed_news"));
		var unread = News.Where(n => !read.Contains(n.Id)).OrderByDescending(n => n.Id).ToList();
		return D(unread.Count > 0 ? NewsUrl(r, unread[0].Id) : "", r.U.Presents.Count > 0 ? 1 : 0, News.Max(n => n.Id),
			unread.Count > 0 ? unread[0].Id : 0);
	}

	object MedalGetItem(Req r) => Update(r, new[] { "medal" });

	object MedalGetTotalBonus(Req r)
	{
		if (r.U.TotalBonus.Contains(r.Int("total_bonus_id"))) return new Err(103);
		r.U.TotalBonus.Add(r.Int("total_bonus_id"));
		return Update(r, Array.Empty<string>());
	}

	// The invite code is the inviter's user_id3. Codes (InviteItem): 1 no such code, 2 the inviter is full, 3 not allowed.
	object Invite(Req r)
	{
		User inviter = State.FindById3(r.Str("invite_code"));
		if (inviter == null) return D(1);
		if (inviter == r.U || r.U.Invited) return D(3);
		if (inviter.InviteCount >= InviteMax) return D(2);
		r.U.Invited = true;
		inviter.InviteCount++;
		Give(r.U, InviteReward.ItemId, InviteReward.Count, "招待特典");
		Give(inviter, InviteReward.ItemId, InviteReward.Count, "招待成功特典");
		return D(0);
	}

	// Codes (Seq_Setting): 1 no such code, 2 used by someone else, 3 this user already sent one.
	object SerialCodeInput(Req r)
	{
		string code = r.Str("serial_code");
		if (!SerialCodes.TryGetValue(code, out var items)) return D(1);
		if (r.U.SerialCode != null) return D(3);
		if (State.UsedSerials.ContainsKey(code)) return D(2);
		State.UsedSerials[code] = r.U.Id;
		r.U.SerialCode = code;
		foreach (var (item, count) in items) Give(r.U, item, count, "シリアルコード特典");
		return D(0);
	}

	object Ending(Req r)
	{
		State.LastEnding = new EndingReport { UserId = r.U.Id, Round = r.Int("round"), Time = DateTime.Now };
		return null;
	}

	object Inquiry(Req r)
	{
		string mail;
		try { mail = Rj256(r.Str("mail_address"), false); }
		catch (Exception) { return new Err(103); }
		State.LastInquiry = new Inquiry { UserId = r.U.Id, Phone = r.Str("phone"), Os = r.Str("os"), MailAddress = mail, Text = r.Str("inquiry") };
		return null;
	}

	object UpdatePushNotify(Req r)
	{
		r.U.DeviceToken = r.Str("dev_token");
		r.U.RegistrationId = r.Str("reg_id");
		r.U.PushEnabled = r.Int("enable");
		return null;
	}

	// /web/phone_change_code?uid=&uid2= issues a transfer code; /web/gacha_top links each gacha as
	// "id&name&max_pull&use_item_id&gem&medal" (Seq_GachaMenu.LinkEvent); /news/{id} shows a news item.
	string Page(string folder, string kind, System.Collections.Specialized.NameValueCollection query)
	{
		string body;
		if (folder == "news" || int.TryParse(kind, out _))
		{
			var n = News.FirstOrDefault(x => x.Id.ToString() == kind);
			body = n.Title == null ? "<p>not found</p>" : $"<h1>{n.Title}</h1><p>{n.Time}</p>";
		}
		else if (kind == "phone_change_code")
		{
			User u = State.Users.GetValueOrDefault(int.TryParse(query["uid"], out int id) ? id : 0);
			if (u == null || u.Id2.ToString() != query["uid2"]) body = "<p>not found</p>";
			else
			{
				u.TransferCode = RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 10);
				body = $"<h1>機種変更コード</h1><p>ID: <span id=\"user_id\">{u.Id}</span></p><p>コード: <span id=\"code\">{u.TransferCode}</span></p>";
			}
		}
		else if (kind == "gacha_top")
			body = string.Concat(Gachas.Select(g =>
				$"<p><a href=\"unity:{Uri.EscapeDataString($"{g.Id}&{g.Name}&{g.MaxPull}&{g.UseItemId}&{g.Gem}&{g.Medal}")}\">{g.Name}</a></p>"));
		else body = $"<h1>{WebUtility.HtmlEncode(kind)}</h1>";
		return $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body>{body}</body></html>";
	}
}
