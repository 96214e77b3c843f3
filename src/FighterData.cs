
/// <summary>
/// 戦闘キャラクターのデータ
/// </summary>
public class FighterData
{
	/// <summary>
	/// 敵のタイプ (弱点: 魔導書, ソード, ボウ)
	/// </summary>
	public class EnemyType
	{
		public const int MAGIC = 1;
		public const int SWORD = 2;
		public const int BOW = 3;
	}
}
