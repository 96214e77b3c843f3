/*
 * Shows a popup layered over a sequence or over another popup, fading it in and out through its
 * UIPanel and destroying it once faded out. Opening registers it with its parent through AddChild,
 * which disables the parent's back key, and shifts its panel depths by the parent's deepest panel.
 * OnDestroy reverses that registration and lowers the manager's open-popup count. While a fade
 * runs, a generated full-screen collider blocks input. Closing hands CurPopup and any child popups
 * to this popup's own parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeqPopup : MonoBehaviour
{
    /// <summary>
    /// Seconds for both the fade-in and the fade-out tween.
    /// </summary>
    public const float POPUP_DISP_DURATION = 0.2f;

    SeqBase seq_base = null;
    SeqPopup pp_parent = null;
    List<SeqPopup> pp_children = new List<SeqPopup>();
	protected UIPanel panel_in_out = null;
	private UIPanel _button_blocker = null;
	protected bool is_opened = false ;
	protected bool is_closed = false ;
	protected bool is_closing = false ;

	protected string back_sequence = string.Empty;
	protected OnBackButton on_back_button = null;
	protected int child_num = 0;
	protected bool canReturnByHWButton = true; 
	protected bool canReturnByHWButton_temp = true; 

    /// <summary>
    /// The first true builds a child panel holding a widget whose BoxCollider is the normalized
    /// screen size plus 2 units on x and y, so it catches every touch. After that the setter only
    /// toggles its active state. The getter is true only when the blocker exists and is active.
    /// </summary>
    protected bool button_blocker
    {
        get
        {
            return _button_blocker && _button_blocker.cachedGameObject.activeSelf;
        }

        set
        {
			if( !_button_blocker && value )
			{
				_button_blocker = new GameObject( "PopupButtonBlocker" ).AddComponent<UIPanel>();
				TransformUtility.SetParent (_button_blocker.cachedTransform, transform);
				// Taken once, at creation, from the deepest panel at that moment, with 1 as the
				// floor.
				_button_blocker.depth = Mathf.Max (1, GetForwardPanelDepth());
				
				UIWidget widget = new GameObject( "widget" ).AddComponent<UIWidget>();
				TransformUtility.SetParent( widget.cachedTransform, _button_blocker.cachedTransform );
				widget.depth = 1000;
				BoxCollider collider = widget.cachedGameObject.AddComponent<BoxCollider>();
				collider.size = AspectLayout.NormalizedSize;
				collider.size += new Vector3( 2, 2, 1 );
			}
			
			if( _button_blocker )
			{
				_button_blocker.cachedGameObject.SetActive( value );
			}
        }
    }

    protected int button_blocker_depth
    {
        get
        {
            if( _button_blocker == null )
            {
				return Mathf.Max( 1, GetForwardPanelDepth() );
            }
            return _button_blocker.depth;
        }

        // Setting true then false builds the blocker but leaves it hidden, so its depth can be set
        // before any fade has run.
        set
        {
            if( _button_blocker == null )
            {
                button_blocker = true;
                button_blocker = false;
            }
            _button_blocker.depth = value;
        }
    }

	public bool IsClosing
	{
		get { return is_closing; }
	}

	protected virtual void Awake()
    {
		is_opened = false;
		is_closed = false;
		is_closing = false;

		if (panel_in_out == null)
		{
			panel_in_out = gameObject.GetComponent<UIPanel>();
		}
		if ((null != panel_in_out))
		{
			// The popup starts fully transparent; StartOpenEffect tweens the alpha up to 1.
			panel_in_out.alpha = 0.0f;
		}

		// Awake runs during instantiation, so by the time the manager's OpenPopup methods return,
		// this popup is already CurPopup.
		SequenceManager.Instance.OpenPopupCount++;
		SequenceManager.Instance.CurPopup = this;

		// ポップアップが開いた時点で選択暫定ダンジョン確定演出対策
		Seq_Adventure.SetModalDungeon (false);
    }

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && (!SequenceManager.Instance.IsChanging()))
		{
			Debug.Log(  "*** Android BackButton(popup):" + back_sequence );
			if( canReturnByHWButton == false ) return;
			// With neither a callback nor a target, the key is ignored and the popup stays open.
			if (on_back_button == null && back_sequence == string.Empty) return;

			if (null != on_back_button)
			{
				on_back_button();
				on_back_button = null;
			}
			if (back_sequence != string.Empty)
			{
				ChangeSequence(back_sequence);
			}
		}
	}

	private string CheckName( MonoBehaviour obj)
	{
		if( (UnityEngine.Object)obj != null ){
			return obj.ToString();
		}else{
			if( obj == null ){
				return "null";
			}else{
				return "destroyed(" + obj.GetType().ToString() + ")";
			}
		}
	}

	protected virtual void OnDestroy()
	{
		// The count is clamped at zero. When the last popup goes, SetModalDungeon(true) reverses
		// the false that was set in Awake.
		SequenceManager.Instance.OpenPopupCount--;
		Debug.Log ("destroy : " + this + "\npp_parent : " + CheckName(pp_parent));
		if (0 > SequenceManager.Instance.OpenPopupCount)
		{
			SequenceManager.Instance.OpenPopupCount = 0;
		}
		if (0 == SequenceManager.Instance.OpenPopupCount)
		{
			// 婿どんのポップアップが非表示に成ったら表示選択状態を元の確定モードに戻す
			Seq_Adventure.SetModalDungeon(true);
		}

		// The SeqBase link takes priority. A child popup releases its parent popup, which may have
		// been replaced by ChangeParent.
		if (null != seq_base)
		{
			seq_base.RemoveChild();
		}
		else if (null != pp_parent)
		{
			pp_parent.RemoveChild(this);
		}
	}

    /// <summary>
    /// 開く際に呼び出し、親シーケンスのdepth以下になるようにパネルのdepthを調整する。
    /// </summary>
    public void OpenPopupFromSeqBase(SeqBase sb)
    {
        seq_base = sb;
        if (null != seq_base)
        {
            seq_base.AddChild();
        }

        // If the sequence's deepest panel is at depth 5, a popup panel at depth 1 becomes 6 and
        // draws in front.
        int depth = sb.GetForwardPanelDepth();
        this.OffsetPanelDepth(depth);

		StartOpenEffect();
    }

    public void OpenPopupFromPopup(SeqPopup pp)
    {
        pp_parent = pp;
        if (null != pp_parent)
        {
            pp_parent.AddChild( this );
        }

        int depth = pp_parent.GetForwardPanelDepth();
        this.OffsetPanelDepth(depth);

		StartOpenEffect();
    }

    /// <summary>
    /// ポップアップが開いた状態から、次シーケンスに遷移する。
    /// 消え方は個別に対応する必要あり。
    /// </summary>
    public void ChangeSequence(string next)
    {
        if (SequenceManager.Instance.CurPopup == this)
        {
            SequenceManager.Instance.CurPopup = pp_parent;
        }

        // The request climbs the parent chain, fading each popup on the way, until the root popup
        // asks the manager. A root with no SeqBase forces the change.
        StartCloseEffect();
        if (pp_parent)
        {
            pp_parent.ChangeSequence(next);
        }
        else if (seq_base != null)
        {
            SequenceManager.Instance.ChangeSequence(next);
        }
        else
        {
			Debug.LogWarning("SeqPopup Error: No SeqBase! " + gameObject.name);
            SequenceManager.Instance.ChangeSequence(next, true);
        }
    }

    /// <summary>
    /// ポップアップを消去。
    /// 消え方は個別に対応する必要あり。
    /// </summary>
    public void CloseImmediate()
    {
        if (SequenceManager.Instance.CurPopup == this)
        {
            SequenceManager.Instance.CurPopup = pp_parent;
        }
        // Children are moved to this popup's parent so that their later OnDestroy releases a live
        // parent.
        foreach (SeqPopup child in pp_children)
        {
            child.ChangeParent(pp_parent);
        }

        // Destroys at once, with no fade-out.
        comp_close_eff();
    }

    /// <summary>
    /// ポップアップを消去。
    /// 消え方は個別に対応する必要あり。
    /// </summary>
    public virtual void Close()
    {
        if (SequenceManager.Instance.CurPopup == this)
        {
            SequenceManager.Instance.CurPopup = pp_parent;
        }
        foreach (SeqPopup child in pp_children)
        {
            child.ChangeParent(pp_parent);
        }

        StartCloseEffect();
    }

	private void StartOpenEffect()
	{
		if (null != panel_in_out)
		{
			button_blocker = true;
            // The blocker stays up for the 0.2 s fade and is dropped by comp_open_eff, which also
            // marks the popup opened.
            TweenAlpha.Begin(panel_in_out.gameObject, POPUP_DISP_DURATION, 1.0f).SetOnFinished(comp_open_eff);
		}
	}
	private void comp_open_eff()
	{
		is_opened = true;
        button_blocker = false;
	}

	private void StartCloseEffect()
	{
		// Set before the fade, so IsClosing reads true for the whole fade-out.
		is_closing = true;
		
		if (null != panel_in_out)
		{
			button_blocker = true;
            TweenAlpha.Begin(panel_in_out.gameObject, POPUP_DISP_DURATION, 0.0f).SetOnFinished(comp_close_eff);
		}
	}

	private void comp_close_eff() {
		is_closed = true;
		is_closing = false;
        GameObject.Destroy(this.gameObject);
	}

	public void EnableBackButton()
	{
		canReturnByHWButton = true;
	}
	public void DisableBackButton()
	{
		canReturnByHWButton = false;
	}

	public bool IsBackButtonEnabled()
	{
		return canReturnByHWButton;
	}

	/// <summary>
	/// The back-key state is recorded only when the first child arrives, so later additions do not
	/// store the already-disabled state. Example: back enabled, two children added, temp stays
	/// true; removing both re-enables the back key.
	/// </summary>
	public void AddChild( SeqPopup _child )
	{
		pp_children.Add(_child);
		
		// 先に子を持っていない場合はenableだけ覚えておく
		if (0 == child_num) {
			canReturnByHWButton_temp = canReturnByHWButton;
		}

		DisableBackButton();
		++child_num;
	}
	
	public void RemoveChild( SeqPopup _child )
	{		
		pp_children.Remove(_child);
		--child_num;
		if (0 > child_num)
		{
			child_num = 0;
		}
		
		if (0 == child_num) {
			if(canReturnByHWButton_temp) {
				EnableBackButton();
			}else {
				DisableBackButton();
			}
		}
	}

    /// <summary>
    /// 親を変更する時に使用。
    /// いなくなった親にぶら下がっていた場合に、そのまた親にぶら下げるわけです。
    /// </summary>
    public void ChangeParent(SeqPopup _new_parent)
    {
        pp_parent = _new_parent;
    }

    public void OffsetPanelDepth( int _offset )
    {
        // The offset is added to every UIPanel here, including nested ones and this object's own
        // panel.
        UIPanel[] panel = gameObject.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel p in panel)
        {
            p.depth = p.depth + _offset;
        }
    }

    public int GetForwardPanelDepth()
    {
        int result = 0;
        UIPanel[] panel = gameObject.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel p in panel)
        {
            if (result < p.depth)
            {
                result = p.depth;
            }
        }
        return result;
    }

    protected delegate void OnBackButton();
}
