/*
 * Sends network commands one at a time. Each command is a component on this object, found by its
 * class name in url_table, and RegistCmd queues its type. Update starts Connect only when no
 * request is in flight. Connect signs the request with an HMAC-SHA256 hash and posts it with
 * retries. It then lets the command parse the reply, maps the outcome to a NetworkError kept in
 * LastError, shows a warning where asked, and calls the command's success or failure finisher.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// 通信エラー種別 (失敗コールバックと NwManager.LastError に渡る)
/// </summary>
public enum NetworkError {
	NoError,
	Timeout,		// 応答なし (リトライ回数を使い切った)
	ParseFailed,	// 応答を読めない
	ServerError,	// サーバーのエラーコード
	Maintenance,
	NeedVersionUp,
}

public delegate void NwSuccessCallback();
public delegate void NwFailedCallback(NetworkError error);

/// <summary>
/// 通信管理: 登録されたコマンドを1つずつ WWW で送り、応答をコマンドに渡す
/// </summary>
public class NwManager : MonoBehaviour
{
	public class UrlData {
		public string protocol = "http://";
		public string apiName;
		public string method = "POST";	// どのコマンドも Init で WWWForm を作り、認証項目を送るので全て POST
		public bool useOauth = false;
		public bool isFixedKeyHash;		// アカウントが無いうちに送るコマンドは固定キーでハッシュ

		public UrlData(string _api_name, bool _is_fixed_key_hash = false) {
			apiName = _api_name;
			isFixedKeyHash = _is_fixed_key_hash;
		}
	}

	// コマンドのクラス名 → API
	static readonly Dictionary<string, UrlData> url_table = new Dictionary<string, UrlData>() {
		{ "NwCmdCheckNews",					new UrlData("api/CheckNews") },
		{ "NwCmdEnding",					new UrlData("api/Ending") },
		{ "NwCmdEntry",						new UrlData("api/Entry", true) },
		{ "NwCmdGachaDo",					new UrlData("api/GachaDo") },
		{ "NwCmdGachaGetBoxList",			new UrlData("api/GachaGetBoxList") },
		{ "NwCmdGachaGetList",				new UrlData("api/GachaGetList") },
		{ "NwCmdGetNews",					new UrlData("api/GetNews") },
		{ "NwCmdGetVersions",				new UrlData("api/GetVersions", true) },
		{ "NwCmdInquiry",					new UrlData("api/Inquiry") },
		{ "NwCmdInvite",					new UrlData("api/Invite") },
		{ "NwCmdLimitedQuestGet",			new UrlData("api/LimitedQuestGet") },
		{ "NwCmdLogin",						new UrlData("api/Login") },
		{ "NwCmdLoginBonus",				new UrlData("api/LoginBonus") },
		{ "NwCmdMakeUserData",				new UrlData("api/MakeUserData") },
		{ "NwCmdMedalGetItem",				new UrlData("api/MedalGetItem") },
		{ "NwCmdMedalGetTotalBonus",		new UrlData("api/MedalGetTotalBonus") },
		{ "NwCmdPresentBoxGetItem",			new UrlData("api/PresentBoxGetItem") },
		{ "NwCmdPresentBoxGetList",			new UrlData("api/PresentBoxGetList") },
		{ "NwCmdPurchaseBuyGem",			new UrlData("api/PurchaseBuyGem") },
		{ "NwCmdPurchaseGetlist",			new UrlData("api/PurchaseGetlist") },
		{ "NwCmdRecovery",					new UrlData("api/Recovery") },
		{ "NwCmdSerialCodeCheckCampaign",	new UrlData("api/SerialCodeCheckCampaign") },
		{ "NwCmdSerialCodeInput",			new UrlData("api/SerialCodeInput") },
		{ "NwCmdShopGetlist",				new UrlData("api/ShopGetlist") },
		{ "NwCmdTransferTransfer",			new UrlData("api/TransferTransfer", true) },
		{ "NwCmdUpdatePushNotify",			new UrlData("api/UpdatePushNotify") },
		{ "NwCmdUseGem",					new UrlData("api/UseGem") },
		{ "NwCmdUserDataGet",				new UrlData("api/UserDataGet") },
		{ "NwCmdUserDataUpdate",			new UrlData("api/UserDataUpdate") },
		{ "NwCmdUserDataUpdateV2P1",		new UrlData("api/UserDataUpdateV2P1") },
		{ "NwCmdUserDataUpdateV2P2",		new UrlData("api/UserDataUpdateV2P2") },
	};

	// 通信プロトコルの固定キー (RJ256 は 32byte のキーと IV)
	const string RJ256_KEY = "r8Fq2LwX7mZc4TnV9pKs1HdY6gBj3QeA";
	const string RJ256_IV = "Vt5nM0xR3cW8yJ2kP7hL4bZ9sD1fG6qE";
	const string HASH_FIXED_KEY = "H2sK9vQ4mX7pL1cT";

	static NwManager instance = null;
	public static NwManager Instance {
		get {
			return instance;
		}
	}

	public int user_id;
	public int user_id2;
	public string user_id3 = string.Empty;
	/// <summary>
	/// Set at the end of each Connect, before the command's finisher runs, so a callback can read
	/// the outcome of its own request.
	/// </summary>
	public NetworkError LastError = NetworkError.NoError;

	/// <summary>
	/// Holds types, not instances: the same type queued twice sends the same command component
	/// twice.
	/// </summary>
	Queue<Type> cmd_queue = new Queue<Type>();
	bool is_connecting = false;

	void Awake()
	{
		instance = this;
		// 保存済みのユーザーID を最初から持つ (ログイン前に送るコマンド: 起動時の購入の再送など)
		user_id = SystemSaveDataManager.SystemData.user_id;
		user_id2 = SystemSaveDataManager.SystemData.user_id2;
		user_id3 = SystemSaveDataManager.SystemData.user_id3;
		// コマンドの Start (URL の設定) を先に済ませ、GetCmd 直後に ExecCmd できるようにする
		foreach (string name in url_table.Keys) {
			// Type.GetType returns null for a name it cannot resolve, and such an entry gets no
			// component here.
			Type type = Type.GetType(name);
			if (type != null) GetCmd(type);
		}
	}

	public T GetCmd<T>() where T : NwCmdBase
	{
		return (T)GetCmd(typeof(T));
	}

	NwCmdBase GetCmd(Type type)
	{
		Component cmd = GetComponent(type);
		// Only adds a component when none of that type exists, so later calls return the one made
		// in Awake.
		if (cmd == null) cmd = gameObject.AddComponent(type);
		return (NwCmdBase)cmd;
	}

	public UrlData GetData(Type type)
	{
		return url_table[type.Name];
	}

	public void RegistCmd(Type type)
	{
		cmd_queue.Enqueue(type);
	}

	void Update()
	{
		if (!is_connecting && cmd_queue.Count > 0) {
			// Set before the coroutine starts and cleared inside Connect, so at most one request
			// runs at a time.
			is_connecting = true;
			StartCoroutine(Connect(GetCmd(cmd_queue.Dequeue())));
		}
	}

	IEnumerator Connect(NwCmdBase cmd)
	{
		// The same atime and cver strings feed both the hash source and the form fields.
		string atime = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
		string cver = NwConfig.client_ver.ToString();
		string hash_source = cmd.MakeHashSource(user_id, user_id2, cver, atime);
		// Commands whose GetIsFixedKeyHash is true are keyed with the constant; the others use
		// user_id3 as the HMAC key.
		string hash = MakeHash(cmd.GetIsFixedKeyHash() ? HASH_FIXED_KEY : user_id3, hash_source);
		cmd.StartConnect(hash);
		// SaveHash is paired with DeleteHash, which runs only once a reply text has arrived.
		cmd.SaveHash();

		WWWForm form = cmd.GetRequestForm();
		form.AddField("uid", user_id.ToString());
		form.AddField("uid2", user_id2.ToString());
		form.AddField("cver", cver);
		form.AddField("atime", atime);
		form.AddField("hkeys", cmd.hkeys);
		form.AddField("hash", hash);

		bool show_indicator = cmd.IsShowIndicator();
		if (show_indicator) SequenceManager.Instance.OpenConnectingPopup();

		// 実時間で待つ (フレームの時間ではなく)
		string text = null;
		string oauth_header = null;
		while (true) {
			// Each attempt builds a new WWW from the same form and restarts the stopwatch, so
			// every try gets its own timeoutSeconds.
			WWW www = new WWW(cmd.GetRequestUrl(), form);
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			while (!www.isDone && watch.Elapsed.TotalSeconds < NwConfig.timeoutSeconds) {
				yield return null;
			}
			// A finished request that reports an error leaves text null, the same as a timeout, so
			// it is retried.
			if (www.isDone && string.IsNullOrEmpty(www.error)) {
				text = www.text;
				www.responseHeaders.TryGetValue("WWW-AUTHENTICATE", out oauth_header);
			}
			www.Dispose();
			cmd.DecRetryCount();
			// Each attempt uses one retry. The loop stops at the first reply or when RetryCount
			// reaches zero; otherwise it waits waitConnectingSeconds before the next try.
			if (text != null || cmd.RetryCount() == 0) break;

			watch = System.Diagnostics.Stopwatch.StartNew();
			while (watch.Elapsed.TotalSeconds < NwConfig.waitConnectingSeconds) {
				yield return null;
			}
		}

		// Stays Timeout when no attempt returned text, including attempts that ended with an
		// error.
		NetworkError error = NetworkError.Timeout;
		if (text != null) {
			cmd.DeleteHash();
			NwCmdBase.ParseError pe = cmd.Parse(oauth_header, text);
			switch (pe) {
				case NwCmdBase.ParseError.ParseFailed:			error = NetworkError.ParseFailed; break;
				case NwCmdBase.ParseError.Maintenance:			error = NetworkError.Maintenance; break;
				case NwCmdBase.ParseError.UnSupportedVersion:	error = NetworkError.NeedVersionUp; break;
				// A parsed reply counts as success only when the command reports IsFinished;
				// otherwise it is a ServerError.
				default:										error = cmd.IsFinished() ? NetworkError.NoError : NetworkError.ServerError; break;
			}
		}

		if (show_indicator) SequenceManager.Instance.CloseConnectingPopup();
		LastError = error;
		// Cleared before the finishers run, so a command registered from a callback starts on the
		// next Update.
		is_connecting = false;

		if (error == NetworkError.NoError) {
			cmd.FinishOnSuccess();
			yield break;
		}
		// 読めない応答と要バージョンアップは Parse が警告を出している
		if (cmd.IsShowError() && error == NetworkError.Maintenance) {
			WarningManager.Instance.PopupWarning("サーバーメンテナンス中", "申し訳ございません\n時間をおいて再接続を\nお試しください。");
		}
		else if (cmd.IsShowError() && (error == NetworkError.Timeout || error == NetworkError.ServerError)) {
			WarningManager.Instance.PopupWarning("通信エラー", "電波のよいところで\n再度お試しください。");
		}
		cmd.FinishOnError(error);
	}

	static string MakeHash(string key, string source)
	{
		using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? string.Empty))) {
			// Gives lowercase hex with no separators: BitConverter turns the bytes 0xAB, 0x01 into
			// "AB-01", which becomes "ab01". A 32-byte digest gives 64 characters.
			return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(source))).Replace("-", "").ToLower();
		}
	}

	/// <summary>
	/// ハッシュ元文字列用の URL エンコード (RFC 3986)
	/// </summary>
	public static string Encode(string src)
	{
		// Percent-encodes every character outside the unreserved set; for example, "a b&c" becomes
		// "a%20b%26c".
		return Uri.EscapeDataString(src);
	}

	public static string EncryptRJ256_fixed(string text)
	{
		// The text is UTF-8 encoded, encrypted and returned as Base64; DecryptRJ256_fixed reverses
		// these steps.
		return Convert.ToBase64String(RJ256(true, Encoding.UTF8.GetBytes(text)));
	}

	public static string DecryptRJ256_fixed(string text)
	{
		return Encoding.UTF8.GetString(RJ256(false, Convert.FromBase64String(text)));
	}

	static byte[] RJ256(bool encrypt, byte[] input)
	{
		// Rijndael with a 256-bit block rather than AES's 128, in CBC mode with PKCS7 padding;
		// DoFinal processes the whole input in one call.
		PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
		cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(Encoding.ASCII.GetBytes(RJ256_KEY)), Encoding.ASCII.GetBytes(RJ256_IV)));
		return cipher.DoFinal(input);
	}
}
