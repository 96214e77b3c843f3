using UnityEngine;
using System.Collections;

/// <summary>
/// The tower side's HUD: the hero's guts gauge, what the hero carries (sword, bow, shield, magic
/// book, treasures by rarity) and the anchor the boost menu lines up with.
/// </summary>
public class TowerHUD : MonoBehaviour
{
	static TowerHUD _towerHUD;

	public static TowerHUD towerHUD
	{
		get
		{
			if (null == _towerHUD) {
				GameObject anchor = Util.Find("RootMain", "Anchor");
				GameObject hud = Util.Find(Util.Find(anchor, "PanelTower", true), "HUD", true);
				_towerHUD = hud.GetComponent<TowerHUD>();
				if (null == _towerHUD) _towerHUD = hud.AddComponent<TowerHUD>();
			}
			return _towerHUD;
		}
	}

	public Camera cam_hud_far;
	public UISprite hero_guts_gage;
	public UILabel label_guts;
	public UILabel label_sword, label_bow, label_shield, label_magic_book;
	public GameObject go_treasure_rare1, go_treasure_rare2, go_treasure_rare3;
	public UILabel label_treasure;
	public Transform tr_boost_menu;

	void Awake()
	{
		_towerHUD = this;
	}

	void OnDestroy()
	{
		if (_towerHUD == this) _towerHUD = null;
	}

	public GameObject GetSwordCountIcon() { return (null == label_sword) ? null : label_sword.gameObject; }
	public GameObject GetBowCountIcon() { return (null == label_bow) ? null : label_bow.gameObject; }
	public GameObject GetShieldCountIcon() { return (null == label_shield) ? null : label_shield.gameObject; }
	public GameObject GetMagicBookCountIcon() { return (null == label_magic_book) ? null : label_magic_book.gameObject; }
	public GameObject GetTreasureRare1Icon() { return go_treasure_rare1; }
	public GameObject GetTreasureRare2Icon() { return go_treasure_rare2; }
	public GameObject GetTreasureRare3Icon() { return go_treasure_rare3; }

	/// <summary>
	/// The enemy type (1 magic, 2 sword, 3 bow) of the next monster on the hero's way, 0 when none.
	/// </summary>
	public int GetNextMonsterType()
	{
		TowerData.HeroState hs = TowerData.getHeroState();
		int id = QuestData.getNearestMonsterId(hs.quest_id, (int)hs.DistanceNow);
		EnemyData.Row row = (0 < id) ? EnemyData.getEnemyFromIndex(id) : null;
		return (null == row) ? 0 : row.gen;
	}

	/// <summary>
	/// The counts of what the hero carries.
	/// </summary>
	public void setPowerUp()
	{
		TowerData.HeroState hs = TowerData.getHeroState();
		SetLabel(label_sword, hs.swordCount);
		SetLabel(label_bow, hs.bowCount);
		SetLabel(label_shield, hs.shieldCount);
		SetLabel(label_magic_book, hs.magicBookCount);
	}

	public void setStatus()
	{
		setPowerUp();
		SetLabel(label_treasure, TowerData.getHeroState().treasure_list.Count);
		SetGuts();
	}

	static void SetLabel(UILabel _label, int _value)
	{
		if (null != _label) _label.text = _value.ToString();
	}

	void SetGuts()
	{
		int max = Mathf.Max(1, HeroData.userData.guts_max);
		if (null != hero_guts_gage) hero_guts_gage.fillAmount = (float)HeroData.userData.guts / max;
		SetLabel(label_guts, (int)HeroData.userData.guts);
	}

	/// <summary>
	/// Adds _add (negative takes) to the hero's guts, kept within 0 and the maximum, and lets the
	/// gauge follow over a few frames.
	/// </summary>
	public IEnumerator animGutsGauge(int _add)
	{
		double from = HeroData.userData.guts;
		double to = Mathf.Clamp((int)from + _add, 0, HeroData.userData.guts_max);
		HeroData.userData.guts = to;
		for (int i = 1; i <= 10 && null != hero_guts_gage; i++) {
			hero_guts_gage.fillAmount = (float)(from + (to - from) * i / 10) / Mathf.Max(1, HeroData.userData.guts_max);
			yield return null;
		}
		SetGuts();
	}
}
