using UnityEngine;
using System.Collections;

/// <summary>
/// The monster standing in the tower in front of the hero, from the meeting until the fight (the
/// last boss stays until the ending erases it).
/// </summary>
public class TowerMonsterManager : MonoBehaviour
{
	GameObject go_monster;

	public void ShowMonster(int _monster)
	{
		DeleteMonsterObject();
		EnemyData.Row row = EnemyData.getEnemyFromIndex(_monster);
		Object prefab = (null == row) ? null : Resources.Load("Prefabs/Adventure/Tower/Battle/Monster/" + row.data_num);
		if (null != prefab) go_monster = NGUITools.AddChild(gameObject, prefab as GameObject);
	}

	public void DeleteMonsterObject()
	{
		if (null != go_monster) Destroy(go_monster);
		go_monster = null;
	}

	public IEnumerator EraceLastBoss()
	{
		if (null != go_monster) {
			TweenAlpha.Begin(go_monster, 2f, 0f);
			yield return new WaitForSeconds(2f);
		}
		DeleteMonsterObject();
	}
}
