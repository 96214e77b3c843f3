/*
 * Shows the counts of dungeon items and notifies Seq_Adventure when it closes. Orbs come from the
 * tower hero state; hammers and three kinds of keys come from the adventure teacher data. Init
 * runs from Start, so the labels are filled once when the popup appears and are not refreshed
 * while it stays open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
//====================================================================================
//ダンジョンアイテム
//====================================================================================
public class Pop_DungeonItem : SeqPopup {
	/// <summary>
	/// Each label is optional; a null one is skipped.
	/// </summary>
	public UILabel label_orb;
	public UILabel label_hammer;
	public UILabel label_key;
	public UILabel label_key_I;
	public UILabel label_key_M;
	protected override void Start () {
		base.Start ();
		Init();
	}
	protected override void OnDestroy () {
		//基底クラスのOnDestroyを呼び出します
		base.OnDestroy ();
	}

	protected override void Update () {
		base.Update ();
	}

	private void Init(){
		GameObject go = this.gameObject;
		UI_Utils.SetButton (go, "ButtonClose/Button",	delegate {
			Debug.Log("cancel");
			StartCoroutine( main.Instance.DelayAction( delegate { 
				Close();
				// Tells the adventure sequence that the item window has closed, after Close is
				// requested.
				Seq_Adventure.Instance.OnItemWindowClose();
			} ) );
		});

		TeacherData.AdventureTeacherData td = TeacherData.adventureTeacherData;

		TowerData.HeroState hs = TowerData.getHeroState ();

		if (null != label_orb) {
			// {0:d} prints the count as a whole number. For example, a count of 3 shows as オーブｘ3.
			label_orb.text = string.Format ("オーブｘ{0:d}" , hs.orbCount);
		}

		if (null != label_hammer) {
			label_hammer.text = string.Format ("ハンマーｘ{0:d}" , td.hammerCount);
		}

		if (null != label_key) {
			label_key.text = string.Format ("扉の鍵ｘ{0:d}" , td.keyCount);
		}
		if (null != label_key_I) {
			label_key_I.text = string.Format ("鉄の鍵ｘ{0:d}" , td.keyIronCount);
		}
		if (null != label_key_M) {
			label_key_M.text = string.Format ("心の鍵ｘ{0:d}" , td.keyMindCount);
		}
		//位置調整
		Vector3 add_pos = main.Instance.main_camera.ScreenToWorldPoint (new Vector3(AspectLayout.ScreenWidth/2, AspectLayout.ScreenWidth/2, 0) );
		this.transform.position = add_pos;
	}
}
