/// <summary>
/// アイテムの並び順. ソートリストの項目の並び(新着順, 旧着順, ID小さい順, レア度, レベル, 攻撃力, 防御力, 重い順)と同じ順.
/// </summary>
public enum ItemSortType
{
	New = 0,
	Old_Test = 1,
	ID = 2,
	Rare = 3,
	Lv = 4,
	Atk = 5,
	Def = 6,
	Weight = 7,
}
