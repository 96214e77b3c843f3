/// <summary>
/// 漫符の表示位置. モデル内の "emoticon_Top" / "emoticon_Side" + 名前 のノードに出す.
/// </summary>
public enum EmoticonPosition
{
	TL,
	TR,
	ML,
}
