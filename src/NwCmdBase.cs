/*
 * Base class for network API commands that run as components. Start looks up the concrete type's
 * API name, protocol, HTTP method, OAuth use and hash mode through NwManager. A subclass calls
 * Init to reset its request, adds parameters through the Set*Param helpers, then calls Exec, which
 * builds the final URL or form and registers the type with NwManager. Parse turns a response's
 * OAuth header, server result code and the subclass's MakeData return into a ParseError and
 * status. StartConnect, FinishOnSuccess and FinishOnError move that status, and CallDelegate fires
 * the matching callback once before clearing both.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;

public abstract class NwCmdBase : MonoBehaviour {
    public enum NwCmdRequestResult {
		Requested,
		NotRequested_Tutorial,
		NotRequested_Error,
	}

	public enum NwCmdStatus {
		Init,
		Connecting,
		Finished,
		Error
	}

	public enum ParseError {
		OauthExpired,
		OauthInvalidToken,
		OauthRefreshFailed,
		ParseFailed,
		Inconsistent,
		UnSupportedVersion,
		Maintenance,
		ServerError,
		InvalidRequest,
		InvalidClock,
		LoginAccountStop,	// 利用停止
		WrongPassword,
		InvalidTerminal,
		InvalidHash,
		InvalidUserId2,
		OtherError,
		DbRecordNothing,
		NoError,
	}
	public enum RequestType {
		Get,
		Post,
		Put,
		Delete
	}

    private bool isShowError = true;
	protected string hash = string.Empty;
	private NwSuccessCallback				successCallBack;
	private NwFailedCallback				failedCallBack;

	protected WWWForm				 		wwwForm;
	protected Hashtable						wwwParam;
	protected List<string>					urlParam;
	/// <summary>
	/// Status flow: Init → Connecting (StartConnect, RetryTest) → Finished or Error (Parse,
	/// FinishOnSuccess, FinishOnError). Init and ResetCmd go back to Init.
	/// </summary>
	protected NwCmdStatus					acf;			// ApiCallFlag
	private bool							isShowIndicator;
	private bool							isCheckAppliVer;
	protected int                           retryCount;
	private string							requestMethod;
	private string							requestUrl;
	private string							requestBaseUrl;
	private string							requestFormat;
	private RequestType						requestType;
	private string							apiName;
	private bool							useOauth;
	private bool							isFixedKeyHash;
	/// <summary>
	/// A comma-separated list of the key names that MakeHashSource put into the hash source, in the
	/// same order.
	/// </summary>
	public	string							hkeys;
    /// <summary>
    /// Updated only when Parse sees result code 0 or 1000. Until then it keeps its default value,
    /// so IsChangeDate reports true.
    /// </summary>
    private System.DateTime last_connect;
    private static Dictionary<string, int> acg;

	/// <summary>
	/// インスタンス
	/// </summary>
	protected NwCmdBase()
        : base()
	{

	}

	// クエリ要求確認
	public bool IsShowIndicator()
	{
		return isShowIndicator;
	}

	public bool IsShowError()
	{
		return isShowError;
	}

	public bool IsCheckAppliVer()
	{
		return isCheckAppliVer;
	}

	/// <summary>
	/// The parameter helpers and Init need these collections, so they can only run after Awake.
	/// </summary>
	private void Awake()
	{
		// インスタンス生成時に初期化。フィールドを事前に継承していると不味い
		wwwParam = new Hashtable();
		urlParam = new List<string>();
		isShowIndicator = true;
		hkeys = string.Empty;
	}

	private void Start()
	{
		// Looks up the configuration by runtime subclass type. The request path is the base URL
		// plus the API name. A method other than the four below leaves requestType at its default,
		// Get.
		NwManager.UrlData data = NwManager.Instance.GetData(GetType());
		requestFormat	= data.apiName;
		apiName			= data.apiName;
		requestBaseUrl	= data.protocol + NwConfig.host;
		requestMethod	= data.method;

		if ( requestMethod.CompareTo("GET") == 0 )
		{
			requestType = RequestType.Get;
		}
		else if ( requestMethod.CompareTo("POST") == 0 )
		{
			requestType = RequestType.Post;
		}
		else if ( requestMethod.CompareTo("PUT") == 0 )
		{
			requestType = RequestType.Put;
		}
		else if ( requestMethod.CompareTo("DELETE") == 0 )
		{
			requestType = RequestType.Delete;
		}
		acf = NwCmdStatus.Init;
		useOauth = data.useOauth;
		isFixedKeyHash = data.isFixedKeyHash;
	}

	public void SetCallBack( NwSuccessCallback cbSuccess, NwFailedCallback cbFailed = null )
	{
		successCallBack = cbSuccess;
		failedCallBack = cbFailed;
	}

	protected void Exec()
	{
		if( urlParam.Count > 0 )
		{
			// The URL built in Init may contain {0}-style placeholders, which are filled in the
			// order SetUrlParam was called. For example, format "user/{0}" with urlParam ["42"]
			// becomes "user/42".
			requestUrl = string.Format (requestUrl, urlParam.ToArray());
		}

		// URLにパラメータをくっつけるタイプ
		if ( requestMethod.CompareTo("GET") == 0 )
		{
			if (wwwParam.Count > 0) 
			{
				requestUrl += "?";
				foreach (DictionaryEntry pa in wwwParam)
				{
					// Values are URL encoded, keys are added as they are; the trailing '&' is cut off
					// afterwards.
					requestUrl += pa.Key + "=" + EncodeUtf8(Convert.ToString(pa.Value)) + "&";
				}
				requestUrl = requestUrl.Substring( 0, requestUrl.Length - 1 );
			}
		}

		// 個別のパラメータを詰めるタイプ
		else
		{
			// Any other method posts every parameter as a form field through ToString. Init must
			// have created wwwForm first.
			foreach (DictionaryEntry pa in wwwParam)
			{
				wwwForm.AddField(pa.Key.ToString(), pa.Value.ToString());
			}
		}

		NwManager.Instance.RegistCmd(GetType());
	}

	public void SetHideIndicator()
	{
		isShowIndicator = false;
	}

	public void ResetHideIndicator()
	{
		isShowIndicator = true;
	}

	protected virtual int MakeData( JsonData data, string original = null)
	{
		return 0;
	}

	public RequestType GetRequestType()
	{
		return requestType;
	}

	public string GetRequestUrl()
	{
		return requestUrl;
	}

	public WWWForm GetRequestForm()
	{
		return wwwForm;
	}

	public bool UseOAuth()
	{
		return useOauth;
	}

	public string GetRequestMethod()
	{
		return requestMethod;
	}

	public bool GetIsFixedKeyHash()
	{
		return isFixedKeyHash;
	}

	public ParseError Parse(string oauthHeader, string resText)
	{
		ParseError pe = ParseError.NoError;

		// The OAuth header is checked before the body. "invalid_request" is also reported as
		// OauthInvalidToken.
		if (useOauth && !string.IsNullOrEmpty(oauthHeader))
		{
			Debug.Log(oauthHeader);
			if (oauthHeader.IndexOf("expired_token") > 0)
			{
				return ParseError.OauthExpired;
			}
			else if (oauthHeader.IndexOf("invalid_token") > 0)
			{
				return ParseError.OauthInvalidToken;
			}
			else if (oauthHeader.IndexOf("invalid_request") > 0)
			{

				return ParseError.OauthInvalidToken;
			}
		}

		try
		{
			//サーバからのレスポンスをパースしてみる
			JsonData outData = JsonMapper.ToObject<JsonData>(resText);
			int serverResult = (int)outData["result"];
			NwCmdStatus nwacf;

			// 正常系
			if( serverResult == 0 || serverResult == 1000 )
			{
				// MakeData decides success: 0 gives Finished, and 100, 101, 110 and 9999 map to
				// errors. Any other return leaves acf unchanged and pe as NoError. last_connect is
				// updated in all these cases.
				int makeDataResult = MakeData(outData, resText);
				switch( makeDataResult )
				{
					case 0 :		// OK
						acf = NwCmdStatus.Finished;
						break;

					case 100 :	// 利用停止
						pe = ParseError.LoginAccountStop;
						acf = NwCmdStatus.Error;
						break;

					case 101 :	// デバイス初期化
						pe = ParseError.InvalidTerminal;
						acf = NwCmdStatus.Error;
						break;

					case 110 :	// DBレコードなし
						pe = ParseError.DbRecordNothing;
						acf = NwCmdStatus.Error;
						break;

					case 9999 :			// UNKOWN ERROR
						pe = ParseError.OtherError;
						acf = NwCmdStatus.Error;
						break;
				}
                last_connect = System.DateTime.Now;
			}
			// 異常系
			else
			{
				nwacf = NwCmdStatus.Finished; // 子クラスで例外処理をさせないための初期化。想定外応答が戻ってきたらError（これがないと成功してしまう）

				// Only picks the ParseError. For example, 10 gives Maintenance and 103 gives
				// NoError. acf becomes Error for every non-success code.
				switch( serverResult )
				{
					case 10: // maintenance
						pe = ParseError.Maintenance;
						nwacf = NwCmdStatus.Error;
						break;
					case 11: // supported_version
						// Code 11 shows the update popup only when Init received _check_appli_ver
						// true. Otherwise pe stays NoError. The popup's button calls WarningVerup.
						if( isCheckAppliVer )	// uriからcheckを呼べないようにもしている（もしかしたら将来的には正式に処理すべきかもしれない）
						{
							string store = "store";
							store = "GooglePlay";
							WarningManager.Instance.PopupWarning(
								string.Empty,
								string.Format("新しいバージョンがあります。\n\n下のボタンをタップすると\n{0}へ遷移します。",store),
                                0,
								true,
								WarningVerup,
								false );

							pe = ParseError.UnSupportedVersion;
							nwacf = NwCmdStatus.Error;
						}
						break;
					case 100: // toast(ログインキー)
						pe = ParseError.InvalidUserId2;
						nwacf = NwCmdStatus.Error;
						break;
					case 101: // hash
						pe = ParseError.InvalidHash;
						nwacf = NwCmdStatus.Error;
						break;
					case 102: // time
						pe = ParseError.ServerError;
						nwacf = NwCmdStatus.Error;
						break;
					case 103: // Invalid request.
						pe = ParseError.NoError;
						break;
					case 1001: // invalid_clock
						pe = ParseError.InvalidClock;
						nwacf = NwCmdStatus.Error;
						break;
					case 1002: // wrong password
						pe = ParseError.WrongPassword;
						nwacf = NwCmdStatus.Error;
						break;
					default:
						pe = ParseError.OtherError;
						nwacf = NwCmdStatus.Error;
						break;
				}

				acf = NwCmdStatus.Error;
			}
		}
		catch (Exception ex)
		{
			// Any failure becomes ParseFailed with Error status and shows a user-facing popup.
			Debug.LogError("makeData error : " + ex.ToString());
			acf = NwCmdStatus.Error;
			pe = ParseError.ParseFailed;
			WarningManager.Instance.PopupWarning(
				"通信エラー",
				"通信データの取得に\n失敗しました。\n\n電波の良いところで\n再起動を行ってください。",
                0,
				true,
				null,
				false );
		}

		return pe;
	}

	public void StartConnect(string _hash)
	{
		// Stores the hash used for this attempt and marks the command as connecting.
		hash = _hash;
		acf = NwCmdStatus.Connecting;
	}

	/// <summary>
	///	接続強制呼び出し
	/// </summary>
	public void RetryTest()
	{
		acf = NwCmdStatus.Connecting;
	}

	public void FinishOnError(NetworkError error)
	{
		// The status is set before CallDelegate, because CallDelegate picks the callback from it.
		acf = NwCmdStatus.Error;
		CallDelegate(error);
	}

	public void FinishOnSuccess()
	{
		acf = NwCmdStatus.Finished;
		CallDelegate(NetworkError.NoError);
	}

	public virtual void SaveHash()
	{

	}

	public virtual void DeleteHash()
	{

	}

	/// <summary>
	/// 各パラメータごとに精査する。応答結果がエラーの場合,式ごとに判定方法は異なる。
	/// </summary>
	protected virtual ParseError CheckError(Hashtable result)
	{
		return ParseError.ParseFailed;
	}

	private ParseError CheckServiceError(Hashtable result )
	{
		string error = result["error"].ToString();

		ParseError pe = ParseError.NoError;
		switch(error)
		{
		case "unsupported_version":
			pe = ParseError.UnSupportedVersion;
			break;
		case "maintenance":
			pe = ParseError.Maintenance;
			break;
		}
		return pe;
	}

	private bool IsInvalidRequest( Hashtable result )
	{
		string error = result["error"].ToString();
		bool invalidRequest = false;

		if ( error.CompareTo("invalid_request") == 0 )
		{
			invalidRequest = true;
		}

		return invalidRequest;
	}

	public bool IsInit()
	{
		if( acf == NwCmdStatus.Init ) return true;
		return false;
	}

	public bool IsError()
	{
		bool ret =( acf == NwCmdStatus.Error );
		return ret;
	}

	public bool IsFinished()
	{
		if( acf == NwCmdStatus.Finished ) return true;
		return false;
	}

	public bool IsConnecting()
	{
		if( acf == NwCmdStatus.Connecting ) return true;
		return false;
	}

	public void CallDelegate(NetworkError error)
	{
		// Finished calls the success callback. Error or Connecting passes the error to the failure
		// callback. Init calls neither. Both callbacks are cleared afterwards in every case, so
		// each SetCallBack fires at most once.
		if( IsFinished() )
		{
			if (successCallBack != null)
			{
				successCallBack();
			}
		}
		else if( IsError() || IsConnecting() )
		{
			if (failedCallBack != null)
			{
				failedCallBack(error);
			}
		}

		ResetCallBack();
	}

	public void ResetCallBack()
	{
		successCallBack = null;
		failedCallBack = null;
	}

	// パラメータ設定
	protected void SetIntParam( string name, int value )
	{
		// Every setter uses Hashtable.Add, which throws ArgumentException on a repeated name, so
		// each name can be set once per Init.
		wwwParam.Add( name, value );
	}

	protected void SetLongParam( string name, long value )
	{
		wwwParam.Add( name, value );
	}

	protected void SetStrParam( string name, string value )
	{
		wwwParam.Add( name, value );
	}

	protected void SetUTF8Param(string name,string value)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(value);
		string utf8str = Encoding.UTF8.GetString(bytes);

		wwwParam.Add(name, utf8str);
	}

	protected void SetFloatParam( string name, float value )
	{
		wwwParam.Add( name, value );
	}

	// パラメータ設定
	protected void SetBoolParam( string name, bool value )
	{
		// Sends booleans as "true" or "false".
		wwwParam.Add( name, value.ToString().ToLower() );
	}

	// パラメータ設定(URL)
	protected void SetUrlParam( string value )
	{
		urlParam.Add(value);
	}

	/// <summary>
	/// 指定した文字列配列をパラメータに設定します。
	/// </summary>
	/// <param name="name">設定パラメータ名</param>
	/// <param name="values">設定配列</param>
	/// <param name="ignoreOrder">
	/// 属性なしの配列の場合は true
	/// 属性ありの配列の場合は false
	/// </param>
	protected void SetStringArrayParam( string name, string[] values, bool ignoreOrder )
	{
		// With ignoreOrder true, keys are name[0], name[1] and so on. With false, they are name_1,
		// name_2. For example, ("ids", [5,6], false) gives ids_1=5 and ids_2=6.
		int len = values.Length;

		if ( ignoreOrder )
		{
			// 属性なし
			for ( int i = 0; i  < len; i++ )
			{
				wwwParam.Add( name + "[" + i + "]", values[i] );
			}
		}
		else
		{
			// 属性あり
			for ( int i = 0; i  < len; i++ )
			{
				wwwParam.Add( name + "_" + (i + 1), values[i] );
			}
		}
	}

	/// <summary>
	/// 指定した整数配列をパラメータに設定します。
	/// </summary>
	/// <param name="name">設定パラメータ名</param>
	/// <param name="values">設定配列</param>
	/// <param name="ignoreOrder">
	/// 属性なしの配列の場合は true
	/// 属性ありの配列の場合は false
	/// </param>
	protected void SetArrayParam( string name, int[] values, bool ignoreOrder )
	{
		int len = values.Length;

		if ( ignoreOrder )
		{
			// 属性なし
			for ( int i = 0; i  < len; i++ )
			{
				wwwParam.Add( name + "[" + i + "]", values[i] );
			}
		}
		else
		{
			// 属性あり
			for ( int i = 0; i  < len; i++ )
			{
				wwwParam.Add( name + "_" + (i + 1), values[i] );
			}
		}
	}

	/// <summary>
	/// 指定した整数配列をパラメータに設定します。
	/// </summary>
	/// <param name="name">設定パラメータ名</param>
	/// <param name="values">設定配列</param>
	/// <param name="ignoreOrder">
	/// 属性なしの配列の場合は true
	/// 属性ありの配列の場合は false
	/// </param>
	protected void SetArrayParam( string name, long[] values, bool ignoreOrder )
	{
		int len = values.Length;

		if ( ignoreOrder )
		{
			// 属性なし
			for ( int i = 0; i  < len; i++ )
			{
				wwwParam.Add( name + "[" + i + "]", values[i] );
			}
		}
		else
		{
			// 属性あり
			for ( int i = 0; i  < len; i++ )
			{
				wwwParam.Add( name + "_" + (i + 1), values[i] );
			}
		}
	}

	/// <summary>
	/// 指定した整数配列をパラメータに設定します。
	/// </summary>
	/// <param name="name">設定パラメータ名</param>
	/// <param name="values">設定配列</param>
	protected void SetArrayParamEx( string name, int[] values )
	{
		int len = values.Length;
		string value_str = string.Empty;

		for ( int i = 0; i  < len; i++ )
		{
			// Joins the values into one underscore-separated value. For example, [3,10,7] gives
			// "3_10_7", and an empty array gives an empty string.
			value_str = value_str + values[i].ToString("d")
									+ ( i < len - 1 ? "_" : string.Empty);
		}

		wwwParam.Add( name, value_str );
	}

	/// <summary>
	/// 指定した整数配列をパラメータに設定します。
	/// </summary>
	/// <param name="name">設定パラメータ名</param>
	/// <param name="values">設定配列</param>
	protected void SetArrayParamEx( string name, long[] values )
	{
		int len = values.Length;
		string value_str = string.Empty;

		for ( int i = 0; i  < len; i++ )
		{
			value_str += values[i].ToString("d")
							   + ( i < len - 1 ? "_" : string.Empty);
		}

		wwwParam.Add( name, value_str );
	}

	/// <summary>
	/// 指定した整数2次元配列をパラメータに設定します。
	/// </summary>
	/// <param name="name"></param>
	/// <param name="values"></param>
	/// <param name="ignoreOrder"></param>
	protected void Set2dArrayParam( string name, int[,] values, bool ignoreOrder )
	{
		// Element [0,1] of "m" becomes "m[0][1]" with ignoreOrder, or "m_1_2" without it.
		int len1 = values.GetLength(0);
		int len2 = values.GetLength(1);
		
		if ( ignoreOrder )
		{
			// 属性なし
			for ( int i = 0; i  < len1; i++ )
			{
				for( int j = 0; j < len2; j++ )
				{
					wwwParam.Add( name + "[" + i + "]" + "[" + j + "]" , values[i,j] );
				}
			}
		}
		else
		{
			// 属性あり
			for ( int i = 0; i  < len1; i++ )
			{
				for( int j = 0; j < len2; j++ )
				{
					wwwParam.Add( name + "_" + (i + 1) + "_" + (j +1) , values[i,j] );
				}
			}
		}
	}
	protected void SetZeroToOneStartDictionary(string name, Dictionary<int, int> values)
	{
		foreach (var kvp in values)
		{
			// Shifts keys up by one, so key 0 is sent as name_1.
			wwwParam.Add( name + "_" + (kvp.Key + 1).ToString(), kvp.Value);
		}
	}

	protected void Init( bool _show_error, int _try_count = -1, bool _check_appli_ver = false )
	{
		// Must run before the parameter setters and Exec each time the command is reused. It
		// rebuilds the URL from the base, so placeholders are filled again. A _try_count of -1
		// uses NwConfig.retryCount.
		wwwForm = new WWWForm();
		wwwParam.Clear();
		urlParam.Clear();
		requestUrl	 = requestBaseUrl + requestFormat;
		acf			 = NwCmdStatus.Init;
		retryCount   = ( _try_count == -1 ? NwConfig.retryCount : _try_count );
		isShowError  = _show_error;
		isCheckAppliVer = _check_appli_ver;
		hash = string.Empty;
    }

    public int RetryCount()
    {
        return retryCount;
    }

    public void DecRetryCount()
    {
        // Stops at zero.
        if( 0 < retryCount ) retryCount--;
    }

    public void ResetCmd()
	{
		acf = NwCmdStatus.Init;
	}

	/// <summary>
	/// APIの名前を返す
	/// </summary>
	/// <returns></returns>
	public string GetApiName()
	{
		return apiName;
	}

	public virtual string MakeHashSource(int uid, int uid2, string cver, string atime)
	{
		// The fixed keys come first, then every parameter in Hashtable order with an encoded
		// value, joined by "&" with the trailing "&" removed. For example, uid 1, uid2 2, cver
		// "1.0", atime "t" and a=5 give "uid=1&uid2=2&cver=1.0&atime=t&a=5", with hkeys
		// "uid,uid2,cver,atime,a".
		string targetStr = "uid=" + NwManager.Encode(uid.ToString())
							+ "&uid2=" + NwManager.Encode(uid2.ToString())
							+ "&cver=" + NwManager.Encode(cver)
							+ "&atime=" + NwManager.Encode(atime)
							+ "&";
		hkeys = "uid,uid2,cver,atime";

		foreach ( DictionaryEntry param in wwwParam )
		{
			targetStr = targetStr + param.Key + "=" + EncodeUtf8(param.Value.ToString()) + "&";
			hkeys = hkeys + "," + param.Key;
		}

		if ( targetStr.Length > 0 )
		{
			targetStr = targetStr.Substring( 0, targetStr.Length - 1 );
		}

		return targetStr;
	}

	protected string EncodeUtf8(string src)
	{
		// C#標準のURLEncodeして、C#とPHPの仕様の差を埋める
		string tmp = System.Uri.EscapeDataString(src);
		// Forces ! ( ) * and ' to be percent-encoded whether or not EscapeDataString left them.
		// For example, "a(b)" ends as "a%28b%29".
		tmp = tmp.Replace("!", "%21");
		tmp = tmp.Replace("(", "%28");
		tmp = tmp.Replace(")", "%29");
		tmp = tmp.Replace("*", "%2A");
		tmp = tmp.Replace("\'", "%27");

		return tmp;
	}

	// 強制アプリ取得
	public void WarningVerup(int param)
	{
		Debug.Log("+++++++++ Warning Verup Delegate : ");
		SequenceManager.Instance.JumpToStore();
	}

	// 前回接続した時点から日付が変わっているかどうか
	//（１日に１回チェックしたい処理のため）
	public bool IsChangeDate()
	{
		bool is_change = true;

		// Compares local calendar dates only, so a success at 23:59 followed by a check at 00:01
		// counts as a change.
		DateTime be = last_connect.Date;
		DateTime af = DateTime.Now.Date;

		if( DateTime.Equals(be,af) )
		{
			is_change = false;
		}

		return is_change;
	}

    // 前回接続した時点から任意の時刻が経過したかどうか
    //（任意の時刻に１回チェックしたい処理のため）
    public bool IsPastMinutes(int min)
    {
        bool is_past = false;

        TimeSpan diff = DateTime.Now.Subtract(last_connect);
        // Whole minutes are truncated. For example, 4 min 59 s counts as 4, so a min of 5 returns
        // false.
        int diff_min = (int)diff.TotalMinutes;

        if( min <= diff_min )
        {
            is_past = true;
        }

        return is_past;
    }
}
