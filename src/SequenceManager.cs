/*
 * Keeps a singleton that owns the current full-screen sequence object. That object is instantiated
 * from Resources under Prefabs/UI_Sequence, parented to Camera/Anchor, and given the inverse of
 * the anchor's scale. A transition pushes the old prefab name onto back_stack, destroys the old
 * object synchronously, then loads the new one. The is_changing flag is checked by the manager and
 * by the Escape handling in sequences and popups. A sequence can be preloaded inactive and swapped
 * in later. The class also loads popups from Prefabs/UI_Popup, tracks the current popup and the
 * open-popup count, and manages a single connecting popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SequenceManager : MonoBehaviour
{
    /// <summary>
    /// 他のファイルからアクセスする用のstatic変数。どこからでも使えるのでバズるかもしれない。
    /// </summary>
    private static SequenceManager instance;
    /// <summary>
    /// Assigned in Awake; it reads null until this component has awoken.
    /// </summary>
    public static SequenceManager Instance { get { return instance; } }
	/// <summary>
	/// An untyped stack of prefab names. The first push can be a null name, because cur_prefab
	/// starts null.
	/// </summary>
	Stack back_stack = new Stack();
	GameObject ui_camera = null;
    GameObject go_parent = null;
    string cur_prefab = null;
    SeqBase cur_seq = null;
    GameObject cur_gameobject = null;

    string pre_loaded_prefab = null;
    SeqBase pre_loaded_seq = null;
    GameObject pre_loaded_gameobject = null;

    bool can_resume_reboot = false;

    string prev_prefab = null;
    GameObject destroy_gameobject = null;
	bool is_changing = false;

	public string PrebPrefabName
	{
		get { return prev_prefab; }
	}

	public GameObject CurGameObject
	{
		get { return cur_gameobject; }
	}
	public string CurPrefabName
	{
		get { return cur_prefab; }
	}

	public SeqBase CurSeq
	{
		get { return cur_seq; }
	}

	public GameObject PreLoadedGameObject
	{
		get { return pre_loaded_gameobject; }
	}
	public string PreLoadedPrefabName
	{
		get { return pre_loaded_prefab; }
	}
	

	public SeqBase PreLoadedSeq
	{
		get { return pre_loaded_seq; }
	}

    public bool CanResumeReboot
    {
        set { can_resume_reboot = value; }
        get { return can_resume_reboot; }
    }

	public delegate void PrevObjectDestroiedDelegate( string prev_name );
	public PrevObjectDestroiedDelegate DelegatePrevDestroied = null;

    int open_popup_count = 0;
    public int OpenPopupCount
    {
        get { return open_popup_count; }
        set { open_popup_count = value; }
    }
 
    public SeqPopup CurPopup
    {
        get;
        set;
    }

    GameObject obj_connecting = null;

	// Use this for initialization
	void Awake ()
    {
        instance = this;
		ui_camera = GameObject.Find("Camera");
        // Sequences and popups are all parented under this anchor, which is found by its hierarchy
        // path.
        go_parent = GameObject.Find("Camera/Anchor");

		ResetBackSequence();

		cur_prefab = null;
        cur_seq = null;
		is_changing = false;

		// Turns off multi-touch and asks for 60 frames per second for the whole app.
		Input.multiTouchEnabled = false;

		Application.targetFrameRate = 60;
	}

	void Start ()
    {
	}

	void Update ()
    {
	}

    /// <summary>
    /// シーケンスの切り替え。引き継ぎ可能。
    /// 動いていなかったらtrueを返す。
    /// </summary>
    public bool ChangeSequence(string next, bool is_force = false)
    {
    	bool ret = false;
        if (!is_changing )
		{
            // The same prefab is ignored unless is_force is set. A forced call reloads the current
            // sequence and pushes its own name onto the stack.
            if (next != cur_prefab || is_force )
            {
				Debug.Log ("SeqMan(ChangeSequence):" + cur_prefab + " -> " + next);
				// Example: while on "A", ChangeSequence("B") pushes "A", so a later BackSequence
				// reloads A.
				PushBackSequence(cur_prefab);
				change_sequence(next);
				ret = true;
            }
            else
            {
            }
		}
        return ret;
    }

    /// <summary>
	/// メモリに読み込むだけ。
    /// 非アクティブなオブジェクトの為、見た目には表示されない。
    /// EraseLoadSequenceを呼んで削除するか、ActivatePreLoadSequenceを呼んで表示できる。
    /// </summary>
    public void PreLoadSequence(string prefab_name)
    {
        GameObject new_loaded = LoadPrefab(prefab_name);
        pre_loaded_prefab = prefab_name;
        pre_loaded_gameobject = new_loaded;
		if (null != new_loaded)
		{
			pre_loaded_seq = new_loaded.GetComponent<SeqBase>();
		}
        // Instantiating an active prefab runs Awake at once; deactivating it here holds back Start
        // until it is activated.
        pre_loaded_gameobject.SetActive(false);
    }

    /// <summary>
    /// 先行読み込みしたSequenceをアクティブ状態にする。
    /// 読み込みが完了していない場合は何も出来ない。
    /// PreLoadSequenceで先に読み込んでおく必要がある。
    /// </summary>
    public void ActivatePreLoadSequence()
    {
        if (null != pre_loaded_gameobject)
        {
            pre_loaded_gameobject.SetActive(true);
        }
    }

    /// <summary>
    /// 先行読み込みしたSequenceに、現在のSequenceを切り替える。
    /// 引き継ぎ可能。同じsequenceだった場合は何も起こらない。
    /// 動いていなかったらtrueを返す。
    /// </summary>
    public bool ChangeToPreLoadSequence()
    {
    	bool ret = false;
		// Needs a preloaded, non-empty name that differs from the current prefab. The
		// already-loaded object becomes current without being instantiated again.
		if (!is_changing && !string.IsNullOrEmpty(pre_loaded_prefab) && pre_loaded_prefab != cur_prefab )
		{
			Debug.Log ("SeqMan(ChangeToPreLoadSequence):" + cur_prefab + " -> " + pre_loaded_prefab);
			PushBackSequence(cur_prefab);
			if (cur_gameobject != null)
			{
				destroy_gameobject = cur_gameobject;
				GoneSequence();
			}

			prev_prefab = cur_prefab;
			cur_prefab = pre_loaded_prefab;
			cur_gameobject = pre_loaded_gameobject;
			cur_seq = cur_gameobject.GetComponent<SeqBase>();
			cur_gameobject.SetActive(true);
			
			pre_loaded_prefab = null;
			pre_loaded_gameobject = null;
			pre_loaded_seq = null;
			ret = true;
		}
		return ret;
    }

    /// <summary>
    /// バックスキーが押されたら一つ前のシーケンスに戻る。
    /// 引き継ぎ不可能。動く前からまたは詰まってる場合はtrueを返す。
    /// </summary>
    public bool BackSequence()
    {
        bool ret = false;
        // A null top, such as the startup entry, is left in place and nothing is loaded. Going
        // back pushes nothing, so the stack shrinks.
        if (!is_changing && back_stack.Count > 0 && back_stack.Peek() != null)
        {
            string pop_prefab = back_stack.Pop().ToString();
            change_sequence(pop_prefab);
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// ポップアップから次シーケンスに遷移。引き継ぎ不可能。
    /// 遷移できなかったらfalseを返す。
    /// </summary>
    public bool ChangeSequenceFromPopup( string next )
    {
        bool ret = false;
        if (!is_changing && next != cur_prefab)
        {
            PushBackSequence(cur_prefab);
            change_sequence(next);
            ret = true;
        }
        return ret;
    }

    public void PushBackSequence(string prefab_name)
    {
		back_stack.Push(prefab_name);
    }

    public string ForcePopSequence()
    {
        // Stack.Pop throws InvalidOperationException when the stack is empty.
        string ret = back_stack.Pop().ToString();
        return ret;
    }

    public void ResetBackSequence()
    {
		back_stack.Clear();
    }

	/// <summary>
	/// シーケンスの変更。非公開の為、外からは使えない。
	/// </summary>
    private void change_sequence(string prefab_name)
    {
		// GoneSequence ends in DestroySequence, which clears is_changing. The flag is therefore
		// false again before the new prefab is loaded, and it is cleared directly when there is no
		// current object.
		is_changing = true;
        if (cur_gameobject != null)
		{
			destroy_gameobject = cur_gameobject;
			GoneSequence();
		}
		else
		{
			is_changing = false;
		}

        GameObject new_gameobject = LoadPrefab(prefab_name);
		prev_prefab = cur_prefab;
        cur_prefab = prefab_name;
		cur_gameobject = new_gameobject;
		if (null != new_gameobject)
		{
			cur_seq = new_gameobject.GetComponent<SeqBase>();
		}
    }

    private GameObject LoadPrefab(string prefab_name)
    {
		// For example, "ui_mypage" loads Prefabs/UI_Sequence/ui_mypage, and the instance is
		// renamed to match.
		string path = "Prefabs/UI_Sequence/" + prefab_name;
		GameObject loaded_gameobject = Instantiate(Resources.Load(path)) as GameObject;
		loaded_gameobject.name = prefab_name;
		loaded_gameobject.transform.parent = go_parent.transform;
		Vector3 parent_scale = go_parent.transform.localScale;
		// The inverse scale cancels the anchor's scale: with an anchor scale of 0.5, the child
		// gets 2, so its world scale stays 1.
		loaded_gameobject.transform.localScale = new Vector3(1.0f / parent_scale.x, 1.0f / parent_scale.y, 1.0f / parent_scale.z);

		return loaded_gameobject;
    }

    /// <summary>
    /// とりあえず変更直前の瞬間にdestroyを実行
    /// </summary>
    private void GoneSequence()
	{	
		DestroySequence();
	}

	public void DestroySequence()
	{
		if (destroy_gameobject)
		{
			Destroy(destroy_gameobject);
			destroy_gameobject = null;
			// Assets used only by the destroyed sequence can be released once it is gone.
			Resources.UnloadUnusedAssets();
		}

		// The listener is called on every DestroySequence, whether or not an object was destroyed.
		if (null != DelegatePrevDestroied)
		{
			DelegatePrevDestroied(prev_prefab);
		}

		is_changing = false;
	}

	public bool IsChanging()
	{
        return is_changing;
	}

	private void CreateStaticObjects()
	{
	}

    /// <summary>
    /// UICameraのアクティブ状態を変える（シーケンス・ポップアップ・静的のアクティブ状態は変わらない）
    /// </summary>
    public void SetActiveUICamera(bool flag)
    {
        ui_camera.SetActive(flag);
    }

	public GameObject AddUIObject(GameObject prefab)
	{
		GameObject instance = Instantiate(prefab) as GameObject;
		instance.transform.parent = go_parent.transform;
		Vector3 parent_scale = go_parent.transform.localScale;
		instance.transform.localScale = new Vector3(1.0f / parent_scale.x, 1.0f / parent_scale.y, 1.0f / parent_scale.z);
		
		return instance;
	}

    /// <summary>
    /// ポップアップを開く時、Pause活動無効にするのでオブジェクトから開かせる
    /// 開く時に親シーケンスのdepth以下になるようにパネルのdepthを調整する。
    /// </summary>
	public GameObject OpenPopupFromSeqBase(string popup_name, Vector3 local_pos, SeqBase sb )
    {
		string path = "Prefabs/UI_Popup/" + popup_name;
        GameObject go_pop = (Resources.Load(path) as GameObject);
        GameObject instance = AddUIObject(go_pop);
        instance.name = popup_name;
		instance.transform.localPosition = local_pos;
		SeqPopup sp = instance.GetComponent<SeqPopup>();
		// Registers the popup with sb and offsets its depths in front of sb's panels.
		sp.OpenPopupFromSeqBase(sb);

		return instance;
    }

    /// <summary>
    /// メインシーケンスを取得し、引数の関数を呼び出します。
    /// </summary>
	public GameObject OpenPopupFromSeqBase(string popup_name, Vector3 local_pos )
    {
		return OpenPopupFromSeqBase(popup_name, local_pos, cur_seq);
    }

    /// <summary>
    /// ポップアップを開く時、Pause活動無効にするのでオブジェクトから開かせる
    /// 開く時に親ポップアップのdepth以下になるようにdepthを調整する。
    /// </summary>
	public GameObject OpenPopupFromPopup(string popup_name, Vector3 local_pos, SeqPopup parent )
	{
		string path = "Prefabs/UI_Popup/" + popup_name;
		GameObject go_pop = (Resources.Load(path) as GameObject);
		GameObject instance = AddUIObject(go_pop);
		instance.name = popup_name;
		instance.transform.localPosition = local_pos;
		SeqPopup sp = instance.GetComponent<SeqPopup>();
		sp.OpenPopupFromPopup(parent);

		return instance;
	}

    public void DestroyAllPopup()
    {
        // Every SeqPopup is destroyed. Each one's OnDestroy then adjusts the count and its parent
        // at the end of the frame.
        SeqPopup[] ps = FindObjectsOfType(typeof(SeqPopup)) as SeqPopup[];
        foreach (SeqPopup p in ps)
        {
            GameObject.Destroy(p.gameObject);
        }
    }

    public SeqPopup[] GetPopups( string popup_name )
    {
        List<SeqPopup> ret = new List<SeqPopup>();
        SeqPopup[] ps = FindObjectsOfType(typeof(SeqPopup)) as SeqPopup[];
        foreach (SeqPopup p in ps)
        {
            // Matching works because the open methods rename each instance to its popup name.
            if (popup_name == p.gameObject.name)
            {
                ret.Add(p);
            }
        }
        return ret.ToArray();
    }

    void OnApplicationQuit()
	{
		SystemSaveDataManager.DeleteSuspendData();		
	}
    
    void OnApplicationPause(bool isPause)
    {	
		if (isPause) {
			Debug.Log ("***************** app paues **********************");
						
		} else {
			Debug.Log ("***************** app resume **********************");	
		}		
    }
    
	public void onResumeRestart(int _error_code)
	{
		// Clears all popups before returning to the title.
		DestroyAllPopup();
		main.Instance.ToTitle();
	}
	
	public void OpenConnectingPopup(bool show_progress = false)
	{
		// Only one connecting popup exists at a time. It attaches to the current popup when there
		// is one, otherwise to the current sequence, and sits at z -5.
		if (null == obj_connecting)
		{
			SeqBase sb = cur_gameobject.GetComponent<SeqBase>();
			if (CurPopup == null)
			{
				obj_connecting = OpenPopupFromSeqBase("ConnectingPopup", new Vector3(0.0f, 0.0f, -5.0f), sb);
			}
			else
			{
				obj_connecting = OpenPopupFromPopup("ConnectingPopup", new Vector3(0.0f, 0.0f, -5.0f), CurPopup);
			}

		}
	}
	
	public void CloseConnectingPopup()
	{
		if (null != obj_connecting)
		{
			SeqPopup sp = obj_connecting.GetComponent<SeqPopup>();
			// Closed without a fade so it disappears at once.
			sp.CloseImmediate();
			obj_connecting = null;
		}
	}
	
	void reset_sequence_objects()
	{
		DestroyAllPopup();
		if (cur_gameobject != null)
		{
			Destroy(cur_gameobject);
			cur_gameobject = null;
		}
	}

	public void GotoMaintenance()
	{
		StartCoroutine( goto_maintenance() );
	}

	IEnumerator goto_maintenance()
	{
		// Waits frame by frame until no transition runs, then removes all popups and the current
		// sequence object. cur_prefab and the back stack are left unchanged.
		while( is_changing )
		{
			yield return null;
		}
		
		reset_sequence_objects();

		yield return null;
	}

	public void JumpToStore()
	{
        // 完全に停止
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
		// Opens the store page in an external handler, then quits the application.
		Application.Quit();
	}
}
