/// <summary>
/// 漫符. 0 は停止, 401 からが Prefabs/Emoticon/emoticonNN (値 - 400).
/// </summary>
public enum EmoticonType
{
	Stop = 0,
	Exclamation = 401,
	Smile = 402,
}
