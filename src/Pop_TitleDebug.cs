	/*
	 * Title-screen debug popup whose buttons are wired in Init, called from Start, by their child
	 * object paths: close, delete dungeon temporary data, reset save data, clear the asset bundle
	 * cache, and open the account info input window. Each click hands its work to
	 * main.Instance.DelayAction, run as a coroutine on this popup, except the account window
	 * button, which opens directly. Several actions close the popup and switch the sequence back
	 * to Title.
	 */
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;


/// <summary>
/// タイトルのデバッグ画面
/// </summary>
public class Pop_TitleDebug : SeqPopup
{
	protected override void Start()
	{
		base.Start();
		Init();
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	private void Init()
	{
		GameObject go = null;
		GameObject root = this.gameObject;

		UI_Utils.SetButton( root, "ButtonClose/Button", () =>
			{
				Debug.Log("cancel");
				StartCoroutine( main.Instance.DelayAction( () =>
						{
							this.Close();
						}));
			} );
		//--------	セーブデータ削除(関係ないデータ全部)	
		UI_Utils.SetButton( root, "02_ButtonDungeonTempDel", () =>
			{
				StartCoroutine( main.Instance.DelayAction( () =>
						{
							//--------	一時データ削除
							//ダンジョンに入る時などに使っている一時的な情報
							SaveDataManager.deleteDungeonTemporary();
							// Closes before asking SequenceManager to change to Title from this
							// popup.
							this.Close();
							//--------	タイトルメニューに戻る
							SequenceManager.Instance.ChangeSequenceFromPopup( "Title" );
						} ) );
			} );
			
		//--------	セーブデータ削除(MasterData以外全部)	
		UI_Utils.SetButton( root, "01_ButtonAllSaveDel", () =>
			{
				StartCoroutine( main.Instance.DelayAction( () =>
						{
							// Setting alpha to 0 hides the panel at once while deleteData resets
							// the save data and returns to Title.
							this.gameObject.GetComponent<UIPanel>().alpha = 0;
							this.StartCoroutine( this.deleteData() );
						} ) );
						
			} );
		
		//--------	キャッシュ削除
		UI_Utils.SetButton( root, "03_ButtonCachDel", () =>
			{
				StartCoroutine( main.Instance.DelayAction( () =>
						{
							//--------	ダウンロードしたアセットバンドルをロードキャッシュから削除
							Caching.CleanCache();
							
							// The notice is opened as a child of this popup at a z 10 less than
							// this popup's own. Type 1 gives a single button, and no callbacks are
							// passed.
							go = SequenceManager.Instance.OpenPopupFromPopup( "WindowGeneral", new Vector3( 0, 0, this.transform.localPosition.z - 10 ), this );
							Pop_WindowGeneral window = go.GetComponent<Pop_WindowGeneral>();
											
							window.Init( "アセットバンドルのキャッシュを削除しました。\n\nアプリの再起動が必要です。\nタスクを削除した後アプリを起動してください。", 1, null, null );
						} ) );
						
			} );
		
		//--------	アカウント情報入力を開く
		GameObject go_grid_onoff = Util.Find( root, "04_ButtonGridOnOff", true );
		// The button object is looked up separately only so its Label child can be relabelled
		// below.
		UI_Utils.SetButton( root, "04_ButtonGridOnOff", () =>
			{
				go = SequenceManager.Instance.OpenPopupFromPopup( "WindowAccountInfoInput", new Vector3( 0, 0, this.transform.localPosition.z - 10 ), this );
				
			} );
			
		UI_Utils.SetLabel( go_grid_onoff, "Label", "アカウント乗っ取り" );
		
		
   }//private void Init()

	//--------	再読み込み
	IEnumerator reloadData()
	{
		yield return StartCoroutine( main.dataManager.DataInitialize() );
		
		//--------	一時データ削除
		//ダンジョンに入る時などに使っている一時的な情報
		SaveDataManager.reInit() ;
		
		//--------	タイトルメニューに戻る
		this.Close();
		SequenceManager.Instance.ChangeSequenceFromPopup( "Title" );
	}
	
	//--------	アプリデータ初期化
	IEnumerator deleteData()
	{
	//キャッシュからデータを読んでるけど、アセットバンドルを消してないからセーブ回りのみになる
		//これがないとレベルが初期化されない
		SaveDataManager.reSet();

		//--------	タイトルメニューに戻る
		this.Close();
		// Yields one frame between Close and the sequence change, so the change starts on the next
		// frame.
		yield return null;
		SequenceManager.Instance.ChangeSequenceFromPopup( "Title" );
	}
}
