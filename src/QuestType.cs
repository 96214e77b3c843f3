/// <summary>
/// クエスト種別. クエストIDの先頭文字 A〜E の順. FlagManager は 0〜4 を回し, エリア選択ボタンの並びもこの順.
/// </summary>
public enum QuestType
{
	Main = 0,
	Limit = 1,
	Request = 2,
	Legend = 3,
	Memory = 4,
	MAX = 5,
}
