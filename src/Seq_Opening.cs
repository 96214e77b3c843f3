/*
 * Runs the opening title: it fades in, plays the title animation and music, and moves to the room
 * after a fixed wait or a tap. On first boot it also downloads game data alongside the animation
 * and holds the exit until loading finishes. A load error stops the title coroutine, and the
 * warning's callback sends the player to the Title sequence. The flags is_finish_load_gd,
 * is_error_load_gd and start_exit_proc coordinate these coroutines; start_exit_proc keeps the
 * automatic exit from starting once a tap has already begun one.
 */
using System.Collections;
using UnityEngine;

public class Seq_Opening : SeqBase
{
	//------------------------------------------------------------------------------
	// インスタンス参照
	//------------------------------------------------------------------------------
	static private Seq_Opening instance;
	static public Seq_Opening Instance { get { return instance; } }

	//------------------------------------------------------------------------------
	// インスペクタから設定する項目
	//------------------------------------------------------------------------------
	// 3Dアニメ
	public GameObject prefab_3d;
	public Animator	text_anim;

	// ゲームデータDLの為のローディング表示
	public GameObject go_loading_root;
	public BootLoadProgressManager	prog_man;
	public UILabel label_text;

	//------------------------------------------------------------------------------
	// private 変数宣言
	//------------------------------------------------------------------------------
	// 3Dアニメ
	private GameObject go_3d;
	private bool start_exit_proc;

	// ゲームデータDLの為のローディング表示
	private bool is_finish_load_gd;
	private bool is_error_load_gd;

	// 初回起動の場合 = true;
	static public bool is_first = false;

	//------------------------------------------------------------------------------
	// unity 関数
	//------------------------------------------------------------------------------
	protected override void Awake()
	{
		// Set before base.Awake runs.
		SequenceManager.Instance.CanResumeReboot = false;
		base.Awake();
		// Only the most recently awakened instance is reachable through Instance.
		instance				= this;
		this.is_error_load_gd	= false;
		this.is_finish_load_gd	= false;
	}

	protected override void Start()
	{
		base.Start();
		Init();
	}

	protected override void Update()
	{
		base.Update();

		// エラー時はタイトル画面へ
		if( this.is_error_load_gd ) {
			// Init starts titleIn by its string name, which is what lets StopCoroutine stop it by
			// the same name here and in OnDestroy; stopping it keeps the automatic exit from
			// running after a failed load.
			this.StopCoroutine("titleIn");
		}
	}

	protected override void OnDestroy()
	{
		this.StopCoroutine("titleIn");
		Destroy3dObject();
		base.OnDestroy();
	}

	//------------------------------------------------------------------------------
	// private 関数
	//------------------------------------------------------------------------------
	//-----------------------------------------------------
	// 起動毎に変動する3Dオブジェクトの Destroy
	// → タイトルから戻った時に Awake 或は Start → オブジェクトが Destroy 後に再生成が発生
	// → ここでのオブジェクト Destroy と再生成を回避
	//-----------------------------------------------------
	private void Destroy3dObject()
	{
		// 3Dオブジェクト Destroy
		GameObject DestroyObjParent = GameObject.Find("3Dobject/Opening");
		if( null != DestroyObjParent ) {
			// Clears whatever an earlier opening left under this parent so that Init does not
			// stack a second copy.
			foreach( Transform child in DestroyObjParent.transform ) {
				Destroy(child.gameObject);
			}
		}
	}

	//-----------------------------------------------------
	// 初期化
	//-----------------------------------------------------
	private void Init()
	{
		// 3Dオブジェクトの削除
		Destroy3dObject();

		// 3Dオブジェクトの生成
		if( null != prefab_3d ) {
			GameObject parent_go_3d = GameObject.Find("3Dobject/Opening");
			// The new instance goes under the same parent that Destroy3dObject clears.
			go_3d = NGUITools.AddChild(parent_go_3d, this.prefab_3d);
		}

		// 「タイトルに入る"処理"」の実行
		StartCoroutine("titleIn");
	}

	//-----------------------------------------------------
	// 「タイトルに入る"処理"」
	//-----------------------------------------------------
	private IEnumerator titleIn()
	{
		// FadeIN
		FadeManager.Instance.FadeIn(null, 1.0f, -10f);

		while (!FadeManager.Instance.IsFinish) {
			yield return null;
		}

		// Only first boot loads data; otherwise the flag is set at once and the later loading wait
		// is skipped.
		if (is_first)
		{
			is_finish_load_gd = false;
			StartCoroutine(LoadGameDatasOnOnly1stBoot(true));
		}
		else
		{
			is_finish_load_gd = true;
		}

		SoundUtil.PlayBGM(SoundUtil.BGM.TITLE, true);
		if (go_3d != null && text_anim != null)
		{
			this.text_anim.gameObject.SetActive(true);
			go_3d.SetActive(true);
		}

		// タイトルアニメ　待ち
		yield return new WaitForSeconds(73f);

		// ゲームデータ取得中はこの先へ進ませない
		if (!this.is_finish_load_gd && null != this.go_loading_root) {

			// Reached only when loading outlasts the title animation. The loop waits until the
			// loader sets is_finish_load_gd; if loading fails, the flag stays false and Update
			// stops this coroutine.
			this.go_loading_root.SetActive(true);
			if( null != this.prog_man ) {
				prog_man.StartProgress();
			}
			if( null != this.label_text ) {
				label_text.text = "ゲームデータのダウンロード中";
			}
			while( !is_finish_load_gd ) {
				yield return null;
			}

		}

		// Skipped when a tap has already started the exit.
		if (!start_exit_proc) {
			StartCoroutine(OnExitTitle());
		}
	}

	//-----------------------------------------------------
	// onClick
	//-----------------------------------------------------
	private void OnClick()
	{
		// A tap skips the title only after first boot and only once; in debug mode every tap
		// starts another exit.
		if ((!start_exit_proc && !is_first) || NwConfig.is_debug_mode)
		{
			StartCoroutine(OnExitTitle());
		}
	}

	//-------------------------------------------------------
	// タイトルを退出する処理
	//-------------------------------------------------------
	IEnumerator OnExitTitle()
	{
		// フェードが始まったらコントロールさせない
		start_exit_proc = true;

		// FadeOUT
		FadeManager.Instance.FadeOut(null, 1.0f, -10f);

		while (!FadeManager.Instance.IsFinish) {
			yield return null;
		}

		// Runs only after the fade-out reports finished.
		main.Instance.TitleToRoom();
	}

	//-------------------------------------------------------
	// ゲームデータ読み込み
	//-------------------------------------------------------
	private IEnumerator LoadGameDatasOnOnly1stBoot(bool _show_error)
	{
		this.is_error_load_gd	= false;
		this.is_finish_load_gd	= false;

		//--------------------------------------------
		// ローディング画面　起動したての時みたいな
		//--------------------------------------------
		if(null != this.label_text) {
			// Overwrites the download text that titleIn may show later; both write the same label.
			label_text.text = "ゲームデータの読み込み中";
		}

		//--------------------------------------------
		// ファイルチェック
		//--------------------------------------------
		if( !TowerFieldDataLoaderManager.Instance.IsExistFiles( ) ) {
			// ファイルダウンロード
			yield return StartCoroutine( TowerFieldDataLoaderManager.Instance.LoadAllAb( null ) );		// ゲームデータ

			// On failure the coroutine ends here, so is_finish_load_gd stays false; the warning
			// calls commErrorDelegate.
			if( TowerFieldDataLoaderManager.Instance.is_load_error ) {
				this.is_error_load_gd = true;
				WarningManager.Instance.PopupWarning( "", "ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。", -1, true, this.commErrorDelegate, false );
				yield break;
			}
		}

		//--------------------------------------------

		// フレーム間に挟むとDLが早くなるかもしれないから入れ込む
		yield return null;

		//--------------------------------------------
		// カードデータの読み込み
		//--------------------------------------------
		if( !CardDataLoaderManager.Instance.IsExistFiles() ) {

			// カードデータの取得
			yield return StartCoroutine( CardDataLoaderManager.Instance.LoadAllAb( null ) );

			// Card data errors are reported only when _show_error is true; otherwise loading goes
			// on and is marked finished. titleIn passes true.
			if( _show_error ) {
				if( CardDataLoaderManager.Instance.is_load_error ) {
					this.is_error_load_gd = true;
					WarningManager.Instance.PopupWarning( "", "ゲームデータが\n読み込みできませんでした。\n\n時間をおいて再度お試しください。", -1, true, this.commErrorDelegate, false );
					yield break;
				}
			}
		}

		yield return null;
		// Set only after both checks have passed, which releases the wait in titleIn.
		this.is_finish_load_gd = true;
	}

	//-------------------------------------------------------
	// 通信中を表示させながら通信エラーが起こった時のコールバックを書いておく必要があるみたいね
	//-------------------------------------------------------
	void commErrorDelegate( int _error_code )
	{
		// Goes back to the Title sequence whatever the error code.
		SequenceManager.Instance.ChangeSequence("Title");
	}
}
