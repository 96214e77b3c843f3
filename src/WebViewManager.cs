/// <summary>
/// Web ページの URL. ページはゲームサーバーの web/ 以下にある
/// </summary>
public static class WebViewManager
{
	public enum KIND
	{
		INFORMATION,
		GACHA_TOP,
		FAQ,
		TERMS_OF_USE,
		PRIVACY_POLICY,
		ACT_ON_SETTLEMENT,
		COMMERCIAL_TRANSACTION_ACT,
		COPY_RIGHT,
		PHONE_CHANGE_GUIDE,
		PHONE_CHANGE_CODE,
	}

	/// <summary>
	/// 例) INFORMATION, "12" → http://(host)web/information/12?uid=(user_id)&uid2=(user_id2) (the page knows the player by the ids)
	/// </summary>
	public static string GetUrl(KIND kind, string param = "")
	{
		return "http://" + NwConfig.host + "web/" + kind.ToString().ToLower() + "/" + param + "?uid=" + SystemSaveDataManager.SystemData.user_id + "&uid2=" + SystemSaveDataManager.SystemData.user_id2;
	}
}
