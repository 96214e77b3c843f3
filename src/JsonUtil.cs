using LitJson;

/// <summary>
/// セーブデータ用の JSON 変換(LitJson)
/// </summary>
public static class JsonUtil
{
	public static string ToJson(object obj)
	{
		return JsonMapper.ToJson(obj);
	}

	/// <summary>
	/// pretty_print が true なら改行・字下げ付きで書き出す
	/// </summary>
	public static string ToJson(object obj, bool pretty_print)
	{
		JsonWriter writer = new JsonWriter();
		writer.PrettyPrint = pretty_print;
		JsonMapper.ToJson(obj, writer);
		return writer.ToString();
	}

	public static T ToObject<T>(string json)
	{
		return JsonMapper.ToObject<T>(json);
	}
}
