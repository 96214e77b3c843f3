/*
 * Opens the monster detail popup through SequenceManager and fills its three labels from an
 * EnemyData row: the name, the comment and a one-line stat summary.
 */
using UnityEngine;

/// <summary>
/// モンスター図鑑の詳細ポップアップ。
/// </summary>
public class Pop_MonsterDetail : SeqPopup
{
	public UILabel monsterName;
	public UILabel comment;
	public UILabel status;

	public static Pop_MonsterDetail PopupFromSeqBase(EnemyData.Row data)
	{
		Pop_MonsterDetail pop = SequenceManager.Instance.OpenPopupFromSeqBase("MonsterDetail", Vector3.zero).GetComponent<Pop_MonsterDetail>();
		pop.Init(data);
		return pop;
	}

	public void Init(EnemyData.Row data)
	{
		monsterName.text = data.monster_name;
		comment.text = data.comment;
		// The HP slot is filled from hp_guts.
		status.text = string.Format("HP {0}  ATK {1}  DEF {2}  SPD {3}", data.hp_guts, data.atk, data.def, data.spd);
	}
}
