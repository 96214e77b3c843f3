/// <summary>
/// その他フラグ. FlagManager が 0〜10 の id で保存する. Dammy はどこにも保存されない.
/// </summary>
public enum OtherFlagList
{
	TutorialFinished = 0,
	NewGameEventFinished = 1,
	QuestClear = 2,
	QuestReturnRoom = 3,
	RememberMemoryNow = 4,
	NewAlert_Phone = 5,
	NewAlert_Present = 6,
	NewAlert_Medal = 7,
	NewAlert_Notice = 8,
	NewAlert_EquipBox = 9,
	NewAlert_ItemBox = 10,
	Dammy = 11,
}
