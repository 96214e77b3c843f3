/// <summary>
/// 装備アイコンに出す状態.
/// </summary>
public enum EquipIconStatusType
{
	Equipping,
}
