/// <summary>
/// GameLog の記録種別. ログデータに数値で保存されるので並びは変えないこと.
/// </summary>
public enum GameLogType
{
	/// <summary>
	/// Values count from zero in this order: Sell is 0, Composition 1, and so on to
	/// AddItemBoxItemRecov at 15.
	/// </summary>
	Sell,
	Composition,
	EvolutionA,
	EvolutionB,
	OverWrite,
	BuyGemStart,
	BuyGemFinish,
	StartGacha,
	UseMeat,
	AddEquipItem,
	AddPresentBoxItem,
	GetPresentBoxItem,
	AddItemBoxItem,
	GetPresentBoxItemRecov,
	AddEquipItemRecov,
	AddItemBoxItemRecov,
}
