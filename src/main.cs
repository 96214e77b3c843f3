/*
 * A MonoBehaviour singleton, assigned in Start, that runs screen-to-screen transitions and owns
 * the shared top status bar, bottom menu and menu background. Start records the 2D UI root's scale
 * and its reciprocal, adds a DataManager, registers the main camera and opens the first sequence.
 * Most transitions are coroutines that fade out, poll FadeManager.IsFinish each frame, call
 * SequenceManager.ChangeSequence while the screen is covered, and then fade back in. The dungeon
 * flows also reset Seq_Adventure.DungeonState. The failure flow shows a result window and waits
 * for a tap, which clears touch_wait through a UIButtonMessage. The three shared UI pieces are
 * created from their prefabs the first time they are shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class main : MonoBehaviour
{
	/// <summary>
	/// Both scale vectors stay at one until Start copies the 2D UI root's local scale here and
	/// stores its per-axis reciprocal in the next field.
	/// </summary>
	public static Vector3 ui2d_scale = Vector3.one;
	public static Vector3 ui2d_scale_inverse = Vector3.one;

	GameObject anchor;
	/// <summary>
	/// Set in Start rather than Awake, so Instance is null for any code that reads it before this
	/// Start has run.
	/// </summary>
	static main instance;
	public static main Instance{
		get{
			return instance;
		}
	}

	public static DataManager dataManager;
	
	
	public GameObject topStatusRoot;
	public GameObject topStatusPrefab;
	TopStatus topStatus;

	public GameObject bottomMenuRoot;
	public GameObject bottomMenuPrefab;
	BottomMenu bottomMenu;

	public GameObject menuBGRoot;
	public GameObject menuBGPrefab;
	MenuBackGround menuBG;

	public Camera main_camera;

	/*  Dialog表示用カメラ  */
	public GameObject go_dialog_camera;

	/// <summary>
	/// failedReturnDungeon sets this to true while it waits for a tap. touchWait, called by name
	/// from the failure window's UIButtonMessage, clears it.
	/// </summary>
	bool touch_wait = false;
	
	void Awake()
	{
	}

	public void OnApplicationQuit()
	{
		
	}
	
	
	void Start()
	{
		instance = this;
		anchor = Util.Find("RootMain","Anchor");

		go_dialog_camera = Util.Find(anchor,"Panel/DialogCamera");

		/*  2D UIの拡縮率を求める   */
		GameObject ui2d = Util.Find("RootMain","UI Root (2D)");
		ui2d_scale = ui2d.transform.localScale;
		// Example: a root scale of (0.0025, 0.0025, 0.0025) gives an inverse of (400, 400, 400).
		ui2d_scale_inverse.x = 1.0f / ui2d_scale.x;
		ui2d_scale_inverse.y = 1.0f / ui2d_scale.y;
		ui2d_scale_inverse.z = 1.0f / ui2d_scale.z;

		dataManager = this.gameObject.AddComponent<DataManager>();
		
		main_camera = Util.FindActive("Camera").GetComponent<Camera>();
		CameraManager.Instance.SetMainCamera(main_camera);

        // Start opens this sequence directly, with no fade.
        SequenceManager.Instance.ChangeSequence("FeeContentsDescription");
	}

	void Update()
	{
	}

	//  =========   シーケンスチェンジ  ==========   //

	/** タイトルから募集画面へ */
	public void TitleToRoom()
	{
		SoundUtil.FadeoutBGM(1f);
		Seq_Room.IsNoticeTiming = true;
		SequenceManager.Instance.CanResumeReboot = true;
		// Any id other than the empty string means an adventure was left unfinished. It resumes
		// with is_resume true, which in GotoTower skips the meat cost and the event save reset.
		string under_quest_id = SaveDataManager.checkUnderAdventure();
		if (under_quest_id != string.Empty)
		{
			GotoTower(under_quest_id, false, true);
		}else
		{
			EventData.GetStartingEvent();
			
			//  マイルーム画面へ         
			ToMyRoom();
		}

	}

	public void ToMyRoom()
	{
		this.StartCoroutine(toSequense("MyRoom"));
	}
	/// <summary>
	/// Shared fade-out, switch, fade-in transition. The sequence changes only after the fade-out
	/// reports finished, so the switch happens while the screen is covered.
	/// </summary>
	private IEnumerator toSequense(string _seq_name)
	{
		FadeManager.Instance.FadeOut();
		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}
		SequenceManager.Instance.ChangeSequence(_seq_name);
		FadeManager.Instance.FadeIn();
		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}
	}

	public void ToQuestMap()
	{
		this.StartCoroutine(toQuestMap());
	}
	private IEnumerator toQuestMap()
	{
		FadeManager.Instance.FadeOut();
		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}
		
		SequenceManager.Instance.ChangeSequence("QuestMap");
		(SequenceManager.Instance.CurSeq as Seq_QuestMap).InitQuestSelect();

		FadeManager.Instance.FadeIn();
		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}
	}

	public void ToEnding(bool _is_review)
	{
		// The flag is set before the coroutine starts, so the Ending sequence can read it when it
		// is created.
		Seq_Ending.is_review = _is_review;
		this.StartCoroutine(toSequense("Ending"));
	}

	public void ToTitle()
	{

		// Unlike the other transitions there is no fade. The shared UI is hidden and the
		// background destroyed before the Title sequence is switched in.
		SequenceManager.Instance.CanResumeReboot = false;
		Instance.ShowTopStatus(false);
		Instance.ShowBottomMenu(false);

		Instance.HideBackGropund();
		Instance.DestroyBackGround();
		SequenceManager.Instance.ChangeSequence("Title");
	}

	public static int Random(int max)
	{
		// Returns 0 to max - 1, because the integer Range excludes its upper bound. A max of 0
		// returns 0.
		return UnityEngine.Random.Range(0, max);
	}

	public static IEnumerator coAnimPlayWait(Animator anim, string anim_name, System.Action action = null)
	{
		// After playing, this waits only when the animator's object has an AnimationEvent. Its
		// eventFuncName is overwritten with a handler that ends the loop on the first event.
		// Without that component, action runs in the same frame.
		anim.Play(anim_name);

		AnimationEvent aevent = anim.GetComponent<AnimationEvent>();
		if (aevent != null)
		{
			bool finish = true;
			aevent.eventFuncName = (GameObject obj, string name) =>
			{
				finish = false;
			};
			while (finish)
			{
				yield return 0;
			}
		}

		if (action != null)
		{
			action();
		}
	}


	public void StartMemoryDungeon(string quest_id)
	{
		CardDataLoaderManager.Instance.UnloadCardSet();
		SoundUtil.FadeoutBGM(1f);//全てのBGMをフェードアウトさせる
		this.StartCoroutine(startMemoryDungeon(quest_id));
	}
	/// <summary>
	/// Unlike the other transitions this does not fade back in. Init runs only when the new current
	/// sequence is a Seq_MemoryQuestStart.
	/// </summary>
	private IEnumerator startMemoryDungeon(string quest_id)
	{
		FadeManager.Instance.FadeOut();
		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}
		SequenceManager.Instance.ChangeSequence("MemoryQuestStart");
		Seq_MemoryQuestStart smqs = SequenceManager.Instance.CurSeq as Seq_MemoryQuestStart;
		if (null != smqs){
			smqs.Init(quest_id);
		}
	}

	public void GotoTower(string quest_id, bool fromroom = true, bool is_resume = false)
	{
		CardDataLoaderManager.Instance.UnloadCardSet();

		// Unless resuming, the quest's meat cost must be taken first. When eatMeat returns false,
		// MyRoom is opened directly with no fade and the BGM keeps playing.
		if (!is_resume && !HeroData.eatMeat(QuestData.UseMeatCount(quest_id)))
		{
			SequenceManager.Instance.ChangeSequence("MyRoom");
		}else
		{
			SoundUtil.FadeoutBGM(1f);//全てのBGMをフェードアウトさせる
			this.StartCoroutine(gotoTower(quest_id, fromroom, is_resume));
		}
	}
	/// <summary>
	/// Order matters. Save data is reset and the bottom menu disabled before the fade. DungeonState
	/// becomes 0 and teacher data is reset before the Adventure sequence is created. The adventure
	/// is started only after one frame, and fade-in waits for field setup.
	/// </summary>
	private IEnumerator gotoTower(string quest_id, bool fromroom, bool is_resume)
	{
		//  イベント発生状況の保存データをリセットする
		if(!is_resume)
		{
			AdventureEventManager.ResetSaveData();
		}

		if (bottomMenu != null)
		{
			bottomMenu.EnableButton(false);
		}

		FadeManager.Instance.FadeOut();
		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}

		Seq_Adventure.DungeonState = 0;
		Seq_Adventure.ArrivedFloor = 1;
		TeacherData.InitData();
		SequenceManager.Instance.ChangeSequence("Adventure");
		
		//  シーケンスを変更してAdventure以下のオブジェクトを生成した後なので一旦Nullを返す
		yield return null;

		// At this point the Adventure objects built by ChangeSequence have had one frame to
		// initialise.
		Debug.Log("GotoTower");

		ShowTopStatus(false);
		ShowBottomMenu(false);
		//生成したダンジョンが描画処理を行うまで待つ
		yield return StartCoroutine(Seq_Adventure.Instance.StartAdventure(quest_id));
		// This is an if, not a loop, so at most one extra frame is spent waiting for the tower
		// field to report IsInit.
		if(!Tower3DManager.Instance.tower_field_manager.IsInit){
			yield return null;
		}

		FadeManager.Instance.FadeIn();
		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}

		// DungeonState moves to 1 only after the fade-in, just before the dungeon start effect
		// plays.
		Seq_Adventure.DungeonState = 1;

		yield return StartCoroutine(Seq_Adventure.Instance.StartDungeonEffect());

		Seq_Adventure.SetModalDungeon(true);	// モーダル制御
		yield return 0;
	}

	/*  シーケンスジャンプ系コルーチン   */
	public IEnumerator returnDungeon(int _return_stat)
	{
		// This is public and is not started in this class, so the caller must start it as a
		// coroutine.
		Seq_Adventure.OnFinishAdventure();

		SoundUtil.FadeoutBGM(1f);

		FadeManager.Instance.FadeOut();
		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}

		// A status of 3 deletes the temporary dungeon data and returns to MyRoom. Any other value
		// returns to QuestMap and initialises its quest result.
		if(_return_stat == 3)
		{
			//  前回の帰還の巻物の魔法データは削除しておく
			SaveDataManager.deleteDungeonTemporary();

			SequenceManager.Instance.ChangeSequence("MyRoom");
		}else
		{
			SequenceManager.Instance.ChangeSequence("QuestMap");
			SequenceManager.Instance.CurGameObject.GetComponent<Seq_QuestMap>().InitQuestResult();
		}


		//  シーケンスを変更してAdventure以下のオブジェクトを生成した後なので一旦Nullを返す
		yield return null;


		//  ダンジョンシーケンスのステータスを初期状態に
		Seq_Adventure.DungeonState = 0;

		// DungeonState is reset to 0 after the new sequence has had a frame, and before the
		// fade-in.
		FadeManager.Instance.FadeIn();

		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}

		yield return 0;
	}

	private void touchWait()
	{
		// Called by name through the UIButtonMessage set on the failure window in
		// failedReturnDungeon.
		touch_wait = false;
	}

	/** ダンジョン帰還処理 */
	public void returnTower(bool _from_mind_dungeon, bool _is_success)	// _from_mind_dungeon : 心の迷路から戻る：1      _is_success:成功か失敗どちらか
	{
		// Failure uses the same failedReturnDungeon for both dungeon kinds. It is started by name,
		// because Unity's StopCoroutine(string) in forceQuitFailure can only stop coroutines that
		// were started with a string.
		Debug.Log("returnTower()");

		Seq_Adventure.OnFinishAdventure();

		SoundUtil.FadeoutBGM(1f);

		//宿屋のモーダルを解除
		Seq_Adventure.SetModalDungeon(false);

		if (_from_mind_dungeon)//trueなら記憶ダンジョンでの救出・死亡
		{
			if (!_is_success)//失敗
			{
				StartCoroutine("failedReturnDungeon");//クリア失敗時
			}
			else//成功
			{
				StartCoroutine(successReturnMindDungeon());//クリア成功時
			}
		}
		else//_from_mind_dungeon == false
		{
			if (!_is_success)//失敗
			{
				StartCoroutine("failedReturnDungeon");//クリア失敗時
			}
			else//成功
			{
				StartCoroutine(successReturnDungeon());//クリア成功時
			}
		}
	}

	/** ダンジョン失敗時 */
	private IEnumerator failedReturnDungeon()
	{
		// The failure window is found under Anchor/Panel. The player model is built as its child
		// at a fixed local position, a scale of 100 and a 90 degree turn about the up axis.
		GameObject panel = Util.Find(anchor, "Panel");
		GameObject window = Util.Find(panel, "YuusyaQuestFailure");
		GameObject fadePanel = Util.Find(window, "fadepanel");

		/*   プレイヤー生成  */
		ModelManager model_man = ModelManager.Generate("H002", window.transform);
		if(null != model_man){
			if(null != model_man.equipCtrl){
				model_man.equipCtrl.Init(false);
			}
			model_man.pos	= new Vector3(-60.0f, -100.0f, -10.0f);
			model_man.scale	= new Vector3(100.0f, 100.0f, 100.0f);
			model_man.rot	= Quaternion.AngleAxis(90.0f, Vector3.up);
		}

		UISprite fade_sprite = fadePanel.GetComponent<UISprite>();
		// The fade sprite and the box collider both take the normalized screen size. A tap
		// anywhere over the window reaches the collider, and UIButtonMessage forwards it to
		// touchWait on this object.
		fade_sprite.width = AspectLayout.NormalizedWidth;
		fade_sprite.height = AspectLayout.NormalizedHeight;

		Animator anim = window.GetComponent<Animator>();

		UI_Utils.addBoxCollider(window, new Vector3(0, 0, 0), new Vector3((float)AspectLayout.NormalizedWidth, (float)AspectLayout.NormalizedHeight, 1f));
		UI_Utils.SetButtonMessage(window, null, this.gameObject, "touchWait");

		window.SetActive(true);

		// The Adventure object is hidden, while the failure window stays active.
		GameObject adventure = Util.Find(anchor, "Adventure");
		if(null != adventure){
			adventure.SetActive(false);	// 非表示
		}

		// A 0.6 second pause after the window appears, before the death animation starts.
		yield return new WaitForSeconds(0.6f);

		if (null != model_man)
		{
			// The event flag picks the BattleDead_B variant instead of BattleDead.
			bool is_brave = FlagManager.IsEventCleared("A19088");
			ModelAnim _anim = ModelAnim.BattleDead;
			if(is_brave)
			{
				_anim = ModelAnim.BattleDead_B;
			}
			model_man.StartAnim(_anim);
		}

		SoundUtil.soundUtil.PlayJingle(SoundUtil.JINGLE.jingle004, false);
		yield return StartCoroutine(coAnimPlayWait(anim, "yuusha_quest_failed_in"));

		yield return new WaitForSeconds(0.1f);

		//  ヒント画像を表示
		TipsController tips = window.GetComponent<TipsController>();
		if(null != tips)
		{
			tips.StartTipsMassage();
		}

		//ダンジョンシーケンスのステータスを初期状態に
		Seq_Adventure.DungeonState = 0;

		//  前回の帰還の巻物の魔法データは削除しておく
		SaveDataManager.deleteDungeonTemporary();

		// Tips are running, the dungeon state is reset and the temporary data is deleted before
		// the wait. Only the tap that calls touchWait moves the flow on.
		touch_wait = true;
		while (touch_wait)
		{
			yield return 0;
		}

		SoundUtil.soundUtil.FadeoutJingle(SoundUtil.JINGLE.jingle004, 1f);
		// The sequence changes before the "out" animation, so the next screen is already set while
		// the window animates away. The model and tips are removed only afterwards.
		if(FlagManager.GetOtherFlag(OtherFlagList.RememberMemoryNow))
		{
			SequenceManager.Instance.ChangeSequence("KoARoom");
		}else
		{
			SequenceManager.Instance.ChangeSequence("MyRoom");
		}

		yield return StartCoroutine(coAnimPlayWait(anim, "yuusha_quest_failed_out"));

		if (null != model_man)
		{
			GameObject.Destroy(model_man.gameObject);
		}

		if(null != tips)
		{
			tips.StopTipsMassage();
		}

		window.SetActive(false);

		yield return 0;
	}

	//Seq_Adventure.shutdown_coroがすでにStopしているので，Shutdown（ここでいう，非表示のfalse）を再度呼ばないでください．
	public void forceQuitFailure()
	{
		//現在のコルーチンを止める
		this.StopCoroutine("failedReturnDungeon");

		// Stops the name-started failedReturnDungeon and then undoes its window. Model children
		// are destroyed, but GetComponentsInChildren(false) finds only active ones, and the window
		// is then deactivated.
		GameObject panel = Util.Find(anchor, "Panel", false);
		if(null != panel){
			GameObject window = Util.Find(panel, "YuusyaQuestFailure", false);
			if(null != window){

				//モデルの削除
				ModelManager[] models = window.GetComponentsInChildren<ModelManager>(false);
				foreach(ModelManager model in models){
					if(null != model){
						GameObject.Destroy(model.gameObject);
					}
				}

				window.SetActive(false);
			}
		}

	}

	/** クリア条件達成時 */
	private IEnumerator successReturnDungeon()
	{
		// Fade out, reset DungeonState, open QuestMap with its quest result, then fade in.
		Debug.Log("coReturnTower()");

		SoundUtil.FadeoutBGM(1f);

		FadeManager.Instance.FadeOut();
		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}

		//  ダンジョンシーケンスのステータスを初期状態に
		Seq_Adventure.DungeonState = 0;

		SequenceManager.Instance.ChangeSequence("QuestMap");
		SequenceManager.Instance.CurGameObject.GetComponent<Seq_QuestMap>().InitQuestResult();

		FadeManager.Instance.FadeIn();

		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}
	}

	/** 記憶の迷路クリア成功時 */
	private IEnumerator successReturnMindDungeon()
	{
		SoundUtil.FadeoutBGM(1f);

		FadeManager.Instance.FadeOut();
		while (!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}

		//ダンジョンシーケンスのステータスを初期状態に
		Seq_Adventure.DungeonState = 0;

		// Ends with the screen still faded out, and no fade-in is started here.
		SequenceManager.Instance.ChangeSequence("MemoryQuestResult");	// JuminLightクエスト結果へ
	}


	/// <summary>
	/// Runs action after sec seconds. action must not be null.
	/// </summary>
	public static IEnumerator coWaitTime(float sec, System.Action action)
	{
		yield return new WaitForSeconds(sec);
		action();
	}

	/// <summary>
	/// Defers action by one frame.
	/// </summary>
	public IEnumerator DelayAction(System.Action action)
	{
		yield return 0;
		action();
	}

	public IEnumerator coAnimPlayCheck(Animator anim)
	{
		// Plays nothing itself. It waits for an AnimationEvent callback if that component exists.
		// Otherwise it waits while the legacy Animation component on the same object is playing.
		// If neither exists, it waits one frame.
		AnimationEvent aevent = anim.GetComponent<AnimationEvent>();
		if (aevent)
		{
			bool finish = true;
			aevent.eventFuncName = (GameObject obj, string name) =>
			{
				finish = false;
			};
			while (finish)
			{
				yield return 0;
			}
		}
		else if (anim.animation)
		{
			while (anim.animation.isPlaying)
			{
				yield return 0;
			}
		}
		else
		{
			yield return 0;
		}
	}

	private delegate IEnumerator coAction();

	public void ShowTopStatus(bool _show, string title = null)
	{
		// The bar is created only once, under topStatusRoot, and reused after that. Showing it
		// also hides the menu background.
		if (null == topStatus)
		{
			if (null != topStatusRoot && null != topStatusPrefab)
			{
				topStatus = NGUITools.AddChild(topStatusRoot, topStatusPrefab).GetComponent<TopStatus>();
				topStatus.name = "TopStatus";
			}
		}

		topStatus.Show(_show, title);

		if (_show)
		{
			HideBackGropund();
		}
	}
	public void UpdateTopStatus()
	{
		if (topStatus)
		{
			topStatus.updateTopStatus();
		}
	}
	
	public void ShowBottomMenu()
	{
		// During tutorial steps, the array picks which of the five bottom buttons are enabled.
		// Example: DO_QUEST enables only index 2 and DO_GACHA only index 3. During DO_EQUIP and
		// DO_ENHANCE, the equip screens disable all five and other screens enable only index 0.
		String prefabName = SequenceManager.Instance.CurPrefabName;

		if (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_QUEST)
		{
			main.Instance.ShowBottomMenu(true, new bool[] { false, false, true, false, false });
		}
		else if (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_GACHA)
		{
			main.Instance.ShowBottomMenu(true, new bool[] { false, false, false, true, false });
		}
		else if (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP)
		{
			if (prefabName == "EquipChange" || prefabName == "EquipEnhance" || prefabName == "EquipBox")
			{
				main.Instance.ShowBottomMenu(true, new bool[] { false, false, false, false, false});
			}
			else
			{
				main.Instance.ShowBottomMenu(true, new bool[] { true, false, false, false, false});
			}
		}
		else if (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE)
		{
			if (prefabName == "EquipChange" || prefabName == "EquipEnhance" || prefabName == "EquipBox")
			{
				main.Instance.ShowBottomMenu(true, new bool[] { false, false, false, false, false });
			}
			else
			{
				main.Instance.ShowBottomMenu(true, new bool[] { true, false, false, false, false });
			}
		}
		else
		{
			// Outside these tutorial steps, the menu is shown with every button enabled through
			// the bool overload.
			main.Instance.ShowBottomMenu(true, true);
		}
	}

	public void ShowBottomMenu(bool _show, bool isEnable = true)
	{
		// Both overloads share the same lazy creation under bottomMenuRoot. The bool form enables
		// or disables all buttons, and the array form sets each button on its own.
		if (null == bottomMenu)
		{
			if (null != bottomMenuRoot && null != bottomMenuPrefab)
			{
				bottomMenu = NGUITools.AddChild(bottomMenuRoot, bottomMenuPrefab).GetComponent<BottomMenu>();
				bottomMenu.name = "BottomMenu";
			}
		}

		bottomMenu.Show(_show, isEnable);
	}

	public void ShowBottomMenu(bool _show, bool[] isEnable)
	{
		if (null == bottomMenu)
		{
			if (null != bottomMenuRoot && null != bottomMenuPrefab)
			{
				bottomMenu = NGUITools.AddChild(bottomMenuRoot, bottomMenuPrefab).GetComponent<BottomMenu>();
				bottomMenu.name = "BottomMenu";
			}
		}

		bottomMenu.Show(_show, isEnable);
	}

	public void UpdateBottomMenu()
	{
		if (bottomMenu)
		{
			bottomMenu.updateAlert();
		}
	}

	public void HideBackGropund()
	{
		// Passing 0 as the count selects the eight-argument overload directly, so no back action
		// is built.
		ShowBackGround(false, null, null, null, null, null, 0, null);
	}

	public void ShowBackGround(bool _show, string grandmaMessage = null, string charaId = "H014", System.Action presentAllGetAction = null, System.Action presentAllDelGetAction = null, int present_count = 0, System.Action gachaLookBoxAction = null, bool backSeqButton = true)
	{
		// When backSeqButton is true, the back action calls BackButton on whatever sequence is
		// current when the button is pressed. This overload also passes its message and charaId in
		// the opposite order the other overload expects.
		System.Action backAction = null;
		if (backSeqButton == true)
		{
			backAction = () =>
			{
				SequenceManager.Instance.CurSeq.BackButton();
			};
		}
		ShowBackGround(_show, backAction, charaId, grandmaMessage, presentAllGetAction, presentAllDelGetAction, present_count, gachaLookBoxAction);
	}

	public void ShowBackGround(bool _show, System.Action backAction, string charaId, string message, System.Action presentAllGetAction, System.Action presentAllDelGetAction, int present_count, System.Action gachaLookBoxAction)
	{
		// The background is created once from menuBGPrefab under menuBGRoot and reused until
		// DestroyBackGround.
		if (null == menuBG)
		{
			if (null != menuBGRoot && null != menuBGPrefab)
			{
				menuBG = NGUITools.AddChild(menuBGRoot, menuBGPrefab).GetComponent<MenuBackGround>();
				menuBG.name = "MenuBackGround";
			}
		}

		menuBG.Show(_show, backAction, message, charaId, presentAllGetAction, presentAllDelGetAction, present_count, gachaLookBoxAction);
	}

	public void ShowBackGroundPhone()
    {
		System.Action backAction = null;  // 決定ボタン後に非表示にするため
        backAction = () =>
        {
            SequenceManager.Instance.CurSeq.BackButton();
        };
        // Unlike ShowBackGround, this does not create menuBG, so the background must already
        // exist. The same applies to the other menuBG wrappers that follow.
        menuBG.ShowBackGroundPhone(backAction);
    }

    public void BackButtonActive(bool isActive)
    {
        menuBG.BackButtonActive(isActive);
    }

    public void BackButtonEnable(bool isEnable)
    {
        menuBG.BackButtonEnable(isEnable);
    }

	public void DestroyBackGround()
	{
		if (null != menuBG)
		{
			GameObject.Destroy(menuBG.gameObject);
		}

		// Setting the field to null makes the next ShowBackGround build a new background from the
		// prefab.
		menuBG = null;
	}

	//表示開始
	public void ShowWebViewUI(string title, string grandmaMessage = null, string charaId = "H014", System.Action presentAllGetAction = null, System.Action presentAllDelGetAction = null, int present_count = 0,  System.Action gachaLookBoxAction = null, bool backSeqButton = true, bool isBottom = false)
	{
		// The top status is hidden but still passed the title. When isBottom is true, the menu
		// uses the tutorial-aware layout. When it is false, the menu is shown with every button
		// disabled. The background is then shown and switched into its web view mode.
		ShowTopStatus(false, title);

		if (isBottom == true)
		{
			ShowBottomMenu();
		}
		else
		{
			ShowBottomMenu(true, isBottom);
		}

		ShowBackGround(true, grandmaMessage, charaId, presentAllGetAction, presentAllDelGetAction, present_count, gachaLookBoxAction, backSeqButton);
		menuBG.ShowWebViewBackGround();
	}
	//表示終了

	public void ShowWebViewBackGround()
	{
		menuBG.ShowWebViewBackGround();
	}

	public void ShowWebViewBackGround2()
	{
		menuBG.ShowWebViewBackGround2();
	}


	public void ShowGachaMonster()
	{
		menuBG.ShowGachaMonster();
	}



	//レビュー呼出
	public void ShowReviewWindow()
	{
		// Opens the review popup through the sequence base at z = -300.
		SequenceManager.Instance.OpenPopupFromSeqBase("WindowWriteReview", new Vector3(0.0f, 0.0f, -300.0f));
	}
}
