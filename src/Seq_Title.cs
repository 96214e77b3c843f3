/*
 * Runs the title screen. On wake it publishes itself as the static instance and shows the debug
 * buttons in debug mode. On start it places the card image, info and UI roots against the camera's
 * top and bottom edges. It picks a first-run or usual card prefab depending on whether save data
 * exists and wires that prefab's transfer button. It then starts the titleIn coroutine, which
 * fills the labels, fades in, shows the card, and starts the BGM once the fade ends. Leaving the
 * title goes through OnExitTitle, which records in a static flag whether a new game was chosen,
 * fades out and changes to BootSequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Xml.Schema;


/// <summary>
/// タイトルシーケンス
/// </summary>
public class Seq_Title : SeqBase
{
	public UILabel label_version;
    public UILabel label_user_id;
	public GameObject go_root;

	public GameObject go_image_root;
	private GameObject go_image;
    public GameObject prefab_first;
    public GameObject prefab_usual;
	
	public GameObject go_info_root;
	public GameObject go_ui_root;

    public UIButton btn_transfer;
	
	private Animator yuusya_anim = null;

	public GameObject[] go_debug_buttons;

	/// <summary>
	/// This is static, so the choice outlives this screen after the change to BootSequence.
	/// OnExitTitle writes it, and it is true only on the new-play path.
	/// </summary>
	public static bool is_start_new_game = false;
	
	
	/// <summary>
	/// Awake sets this to the latest title screen that woke, and nothing here clears it.
	/// </summary>
	private static Seq_Title instance = null;
	public static Seq_Title Instance
	{
		get
		{
			return instance;
		}
	}

	
	protected override void Awake()
	{
		base.Awake();
		
		instance = this;
		
		// デバッグボタンの有効化
		if (NwConfig.is_debug_mode)
		{
			foreach (GameObject go_button in go_debug_buttons)
			{
				if (null != go_button)
				{
					go_button.SetActive(true);
				}
			}
		}

		SequenceManager.Instance.CanResumeReboot = false;

	}
	
	protected override void Start()
	{
		base.Start();
		
		// The viewport points (0.5,0) and (0.5,1) are the bottom and top centres of the camera
		// view. Converting them into go_root's local space lets the roots follow the screen edges
		// at any screen height.
		Vector3 pos_bottom = main.Instance.main_camera.ViewportToWorldPoint(new Vector3(0.5f, 0.0f, 0.0f));
		Vector3 bottom = go_root.transform.InverseTransformPoint(pos_bottom);
		
		Vector3 pos_top = main.Instance.main_camera.ViewportToWorldPoint(new Vector3(0.5f, 1.0f, 0.0f));
		Vector3 top = go_root.transform.InverseTransformPoint(pos_top);



		// カードの位置を調整
		if (null != go_image_root)
		{
			go_image_root.transform.localPosition = new Vector3(0.0f, bottom.y, 0.0f);
			// The card image stays hidden until titleIn activates it after the fade-in has begun.
			go_image_root.SetActive(false);

            TitleTransButtonController trans = null;
            // With no save data the first-run prefab is used. Otherwise the usual prefab is used,
            // and its controller also supplies the animator that titleIn drives.
            if (!SaveDataManager.checkExistData())
			{
				go_image = NGUITools.AddChild(go_image_root, prefab_first);
                trans = go_image.GetComponent<TitleTransButtonController>();
            }
            else
            {
				go_image = NGUITools.AddChild(go_image_root, prefab_usual);
                trans = go_image.GetComponent<TitleTransButtonController>();

                if (null != trans)
                {
                    yuusya_anim = trans.anim_yuusya;
                }
            }
            go_image.transform.localPosition = new Vector3(0.0f, 568.0f, 0.0f);

            if (null != trans)
            {
                this.btn_transfer = trans.button;
                // EventDelegate binds by method name, so renaming OnClickTransferButton breaks
                // this link.
                EventDelegate ed = new EventDelegate(this, "OnClickTransferButton");
                this.btn_transfer.onClick.Add(ed);
            }
        }
		if (null != go_info_root)
		{
		    go_info_root.transform.localPosition = new Vector3(-300.0f, top.y - 24.0f, 0.0f);
		}
		if (null != go_ui_root)
		{
			go_ui_root.transform.localPosition = new Vector3(0.0f, bottom.y + 550.0f, 0.0f);
		}
		
		Init();
	}

	protected override void OnDestroy()
	{
		// The name matches the string form used by StartCoroutine in Init.
		StopCoroutine("titleIn");

		base.OnDestroy();
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		StartCoroutine("titleIn");
	}
	
	/// <summary>
	/// タイトルコールイン
	/// </summary>
	private IEnumerator titleIn()
	{
		SetInfo();
		
		FadeManager.Instance.FadeIn(null,1.0f);
		// This waits one frame after starting the fade before the card image is shown.
		yield return null;
		
		// カードイメージを表示
		go_image_root.SetActive(true);

		if (null != yuusya_anim)
		{
			yuusya_anim.SetInteger("AnimId", 310);
		}


		// The BGM starts only after the fade-in reports that it has finished.
		while(!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}

		// BGMを再生
		SoundUtil.PlayBGM(SoundUtil.BGM.TITLE,true);
	}

	public void SetInfo()
	{
        if (null != label_version)
        {
            label_version.text = "アプリバージョン：[FFFF00]" + NwConfig.client_ver_string;
            label_version.gameObject.SetActive(true);
        }

        if (null != label_user_id)
        {
            // A user id of zero or less hides the label instead of showing a number.
            if (0 < SystemSaveDataManager.SystemData.user_id)
            {
                label_user_id.text = "ユーザー ID：[FFFF00]" + SystemSaveDataManager.SystemData.user_id;
                label_user_id.gameObject.SetActive(true);
            }
            else
            {
                label_user_id.gameObject.SetActive(false);
            }
        }
      
	}
	
	/// <summary>
	/// タイトルがタップされたら
	/// </summary>
	private void titlePush()
	{
		// トランファー中はトランスファーできない
		if (TransferSaveDataManager.IsNowTransfer ())
		{
			// While a transfer is in progress, the title does not proceed: this popup is shown and
			// the tap ends here.
			GameObject select = SequenceManager.Instance.OpenPopupFromSeqBase("WindowNowTransfer",new Vector3( 0.0f, 0.0f, -300.0f),this);
			if(null != select)
			{
				Pop_WindowNowTransfer init = select.GetComponent<Pop_WindowNowTransfer>();
                if (null != init)
                {
                    init.Init(string.Empty, string.Empty);
                }
			}
			return;
		}

		// A flag value of 1 lets the player choose between continuing and new play through the
		// popup's two callbacks. Any other value continues directly.
		if (SystemSaveDataManager.SystemData.select_new_game == 1)
		{
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.OK);
			GameObject select = SequenceManager.Instance.OpenPopupFromSeqBase("WindowStartPlay",new Vector3( 0.0f, 0.0f, -300.0f),this);
			Pop_WindowStartPlay init = select.GetComponent<Pop_WindowStartPlay>();
			if (null != init)
			{
				init.Init(this.StartContinue, this.StartNewPlay);
			}
		}
		else
		{
			StartCoroutine(OnExitTitle(false));
		}
	}

	/// <summary>
	/// The screen and BGM fade out over one second together with a sound effect. The sequence
	/// changes only after the screen fade reports that it has finished.
	/// </summary>
	private IEnumerator OnExitTitle(bool _is_start_new_game)
	{
		is_start_new_game = _is_start_new_game;

		FadeManager.Instance.FadeOut(null , 1.0f);
		SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se019);

		SoundUtil.FadeoutBGM(1.0f);


		while(!FadeManager.Instance.IsFinish)
		{
			yield return null;
		}

		SequenceManager.Instance.ChangeSequence("BootSequence",false);
	}

	private void StartContinue()
	{
		StartCoroutine(OnExitTitle(false));
	}

	private void StartNewPlay()
	{
		StartCoroutine(OnExitTitle(true));
	}


	/// <summary>
	/// デバッグボタンがタップされた
	/// </summary>
	public void OnClickDebugButton()
	{
		Debug.Log("OnClickDebugButton");
		GameObject go = SequenceManager.Instance.OpenPopupFromSeqBase("WindowTitleDebug",new Vector3( 0.0f, 0.0f, -300.0f),this);
	}

	/// <summary>
	/// タイトルの機種変更画面が選択された
	/// </summary>
	public void OnClickTransferButton()
	{
		Debug.Log("OnClickTransferButton");
		// ホームにいるときにトランファーを開いたらトランファー中か？
		if (TransferSaveDataManager.IsNowTransfer ())
		{
			// This is the same transfer-in-progress guard as in titlePush. Without a running
			// transfer, the transfer popup opens instead.
			GameObject select = SequenceManager.Instance.OpenPopupFromSeqBase("WindowNowTransfer",new Vector3( 0.0f, 0.0f, -300.0f),this);
			if(null != select)
			{
				Pop_WindowNowTransfer init = select.GetComponent<Pop_WindowNowTransfer>();
                if (null != init)
                {
                    init.Init(string.Empty, string.Empty);
                }
			}
		}
		else
		{
			SequenceManager.Instance.OpenPopupFromSeqBase("WindowTransfer",new Vector3( 0.0f, 0.0f, -300.0f),this);
		}
	}
}
