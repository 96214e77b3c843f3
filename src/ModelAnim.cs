/// <summary>
/// モデルのアニメーション. 値は Animator の "AnimId" に渡す.
/// 名前はトークスクリプトから EnumConverter で引かれる.
/// </summary>
public enum ModelAnim
{
	/// <summary>
	/// Values are grouped by tens: basic, adventure, battle, event and gacha; numbers in the gaps
	/// have no name.
	/// </summary>
	Stop = 0,
	Wait = 1,
	Walk = 2,

	AdventureWait = 10,
	AdventureWalk = 11,

	BattleWait = 20,
	BattleAttack1 = 21,
	BattleDamage1 = 22,
	BattleDead = 23,
	/// <summary>
	/// Each _B value is its plain counterpart plus 10.
	/// </summary>
	BattleWait_B = 30,
	BattleAttack1_B = 31,
	BattleDamage1_B = 32,
	BattleDead_B = 33,

	EventCasting = 40,
	EventCasting_Loop = 41,
	EventCasting_End = 42,
	EventFaceup = 43,
	EventLookAround = 44,
	EventNo = 45,
	EventPhone = 46,
	EventRun = 47,
	EventSitDown = 48,
	EventSurprise = 49,
	EventTurn = 50,
	EventYes = 51,

	GachaAtackJean = 60,
	GachaAtackKoA = 61,
	GachaAwakeLow = 62,
	GachaAwakeNormal = 63,
	GachaAwakeHigh = 64,
	GachaEmitSmall = 65,
}
