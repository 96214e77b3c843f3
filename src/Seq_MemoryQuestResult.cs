/*
 * Runs the finish of a memory quest as one coroutine started from Start. With the
 * RememberMemoryNow flag set, it shows end text, fades, deletes the temporary dungeon data and
 * returns to KoARoom. Otherwise it shows the hero model, plays a warp sound and a vanish
 * animation, and fades out. It then grants treasure items, orbs, medals and gems from
 * TowerData.heroState, deletes the temporary dungeon data, marks the previous quest cleared, saves
 * and goes to MyRoom. It fades back in after the sequence change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Seq_MemoryQuestResult : SeqBase
{
	public UILabel label_text;
	public GameObject go_chara_root;

	private ModelManager model_man;

	protected override void Start()
	{
		base.Start();
		Init();
	}

	private void Init()
	{
		StartCoroutine( Sequence() );
	}

	private IEnumerator Sequence()
	{
		// 思い出を見る場合
		if(FlagManager.GetOtherFlag(OtherFlagList.RememberMemoryNow))
		{
			// 終了通知テキストを出して
			if(null != this.label_text)
			{
				this.label_text.text = "思い出確認終了！";
			}

			FadeManager.Instance.FadeIn();
			while( ! FadeManager.Instance.IsFinish ){ yield return null; }

			// This wait runs on main's coroutine host and ends on a touch or after two seconds.
			yield return main.Instance.StartCoroutine( IEnums.WaitTouchOrTime( 2.0f ));
		}
		else
		{
			if(null != this.go_chara_root)
			{
				// Model position, rotation and scale are set after creation under go_chara_root.
				this.model_man = ModelManager.Generate( "H001", this.go_chara_root.transform );
				this.model_man.pos = new Vector3(  0f, -266f, -80f );
				this.model_man.rot = Quaternion.AngleAxis( 180f, Vector3.up );
				this.model_man.scale = new Vector3( 150f, 150f, 150f );
				this.model_man.StartAnim( ModelAnim.EventCasting_Loop );
			}

			FadeManager.Instance.FadeIn();
			while( ! FadeManager.Instance.IsFinish ){ yield return null; }

			// SE「瞬間移動」
			SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se122 );

			yield return main.Instance.StartCoroutine( IEnums.WaitTouchOrTime( 2.0f ));

			// 消えるモーション
			this.model_man.StartAnim( ModelAnim.EventCasting_End );

			yield return main.Instance.StartCoroutine( IEnums.WaitTouchOrTime( 0.5f ));
		}

		FadeManager.Instance.FadeOut();
		// Waits for the fade-out to finish before changing sequence.
		while( ! FadeManager.Instance.IsFinish ){ yield return null; }

		// 思い出を見る場合
		if(FlagManager.GetOtherFlag(OtherFlagList.RememberMemoryNow))
		{
			// セーブデータをリセットして
			SaveDataManager.deleteDungeonTemporary();
			// KoA に戻る
			SequenceManager.Instance.ChangeSequence("KoARoom", false);
		}
		else 
		{
			// 前回のクエストを保持しておく
			var nowQuest = SaveDataManager.getPrevQuest();
			
			// 宝箱報酬獲得
			var state = TowerData.heroState;
			// The previous quest and every reward are read before deleteDungeonTemporary below
			// runs.
			foreach( var treasure in state.treasure_list ) ItemManager.addItem( treasure.item_id );
			HeroData.addOrb( state.orbCount );
			HeroData.addMedal( state.medalCount );
			if( state.gemCount > 0 )
			{
				// Gems are sent as a present of item 1401 in gemCount units, and only when the
				// count is positive.
				ItemManager.addPresentData(1401, state.gemCount, "ひきこもりクエストでゲット！", "ひきこもりクエストで取得しました。");
			}
			
			// セーブデータをリセットして
			SaveDataManager.deleteDungeonTemporary();
			// クエストクリア済みにして
			FlagManager.Quest.MemoryQuestClear( nowQuest );

			SaveDataManager.saveStatus();

			// マイルームに帰る
			SequenceManager.Instance.ChangeSequence("MyRoom", false);
		}
		// Fades in after the sequence change, so the next sequence appears from black.
		FadeManager.Instance.FadeIn();
		yield return null;
	}
}
