/*
 * A generic message popup with up to three buttons (yes, no, ok) that callers configure through
 * chained calls. The buttons, their labels and the labels' original texts are gathered lazily into
 * arrays indexed by ButtonType. The Obsolete attributes steer all access through the properties
 * that build those arrays. Awake captures the default texts and hides every button, so each button
 * is shown only when SetButton or ShowButton turns it on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class Pop_MessageWindow : SeqPopup
{
    #region Enums
    /// <summary>
    /// ALL is not an array index: the methods handle it by recursing over the other three types.
    /// </summary>
    public enum ButtonType
    {
        Yes,
        No,
        OK,
        ALL,
    }
    #endregion

    #region Variable
    public UILabel message;
    public UIButton yesButton;
    public UIButton noButton;
    public UIButton okButton;
    public UISprite tutorialGraphics;
    public UISprite spriteBase;

    public Transform tr_root;

    [Obsolete("プロパティ以外でアクセス禁止")]
    private UIButton[] _buttons;
    [Obsolete("プロパティ以外でアクセス禁止")]
    private UILabel[] _buttonTexts;
    [Obsolete("プロパティ以外でアクセス禁止")]
    private string[] _defaultTexts;
    #endregion

    #region Properties
    /// <summary>
    /// Built on first use from the inspector references, in index order Yes, No, OK, so those three
    /// fields must be assigned.
    /// </summary>
    private UIButton[] buttons
    {
        get
        {
            if(null == this._buttons)
            {
                this._buttons = new UIButton[3];
                this._buttons[(int)ButtonType.Yes] = this.yesButton;
                this._buttons[(int)ButtonType.No] = this.noButton;
                this._buttons[(int)ButtonType.OK] = this.okButton;
            }
            return this._buttons;
        }
    }
    /// <summary>
    /// Filling the labels also fills _defaultTexts with each label's text at that moment. Later
    /// edits through SetButton therefore never overwrite the captured defaults.
    /// </summary>
    private UILabel[] buttonTexts
    {
        get
        {
            if(null == this._buttonTexts)
            {
                this._buttonTexts = new UILabel[3];
                this._defaultTexts = new string[3];
                foreach(ButtonType type in this.TypeForEach)
                {
                    this._buttonTexts[(int)type] = this.buttons[(int)type].GetComponentInChildren<UILabel>();
                    this._defaultTexts[(int)type] = this._buttonTexts[(int)type].text;
                }
            }
            return this._buttonTexts;
        }
    }
    private string[] defaultTexts
    {
        get
        {
            // Reading buttonTexts is enough to fill both arrays, so the defaults are captured by
            // this side effect.
            if(null == this._defaultTexts)
            {
                UILabel[] dmy = this.buttonTexts;
            }
            return this._defaultTexts;
        }
    }
    /// <summary>
    /// Yields 0, 1 and 2 as Yes, No and OK, leaving out ALL.
    /// </summary>
    private IEnumerable<ButtonType> TypeForEach
    {
        get
        {
            int i = 0;
            while(i < 3)
            {
                yield return (ButtonType)i;
                ++i;
            }
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// 起動時の処理
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Reading defaultTexts here captures the original labels in Awake, before any SetButton
        // call can change them.
        string[] dmy = this.defaultTexts;
        this.HideButton(ButtonType.ALL);

        if(null != this.tr_root)
        {
            // Only the vertical position changes: it is moved to the room center height from
            // AspectLayout, keeping x and z.
            this.tr_root.localPosition = new Vector3(tr_root.localPosition.x, AspectLayout.getRoomCenterHeight(true, true, true, AnchorObject.AnchorType.Center), tr_root.localPosition.z);
        }
    }

    protected override void Start()
    {
        base.Start();
        // Puts the panel at depth 501 and the button blocker one above it, at 502, whatever the
        // base class set.
        this.panel_in_out.depth=501;
        this.button_blocker_depth=502;
    }

    /// <summary>
    /// メッセージを設定
    /// </summary>
    public Pop_MessageWindow SetMessage(string text)
    {
        this.message.text = text;
        return this;
    }

    /// <summary>
    /// ボタンを設定
    /// </summary>
    public Pop_MessageWindow SetButton(ButtonType type, Action action = null, string text = null, bool close = true)
    {
        // With ALL, the same action, text and close setting go to every button, and each one is
        // shown.
        if(type == ButtonType.ALL)
        {
            foreach(ButtonType t in TypeForEach)
            {
                SetButton(t, action, text, close);
            }
            return this;
        }

        // A null text restores the default label captured in Awake, so passing no text undoes an
        // earlier custom label.
        if(null == text)
        {
            text = this.defaultTexts[(int)type];
        }
        this.buttonTexts[(int)type].text = text;

        if(close)
        {
            // EventDelegate.Set replaces any earlier handler on the button, so calling SetButton
            // again for the same type does not stack actions. When close is true, the caller's
            // action runs before the window closes.
            EventDelegate.Set(
                this.buttons[(int)type].onClick,
                delegate()
                {
                    if(null != action) action();
                    this.Close();
                }
            );
        }
        else
        {
            EventDelegate.Set(
                this.buttons[(int)type].onClick,
                delegate()
                {
                    if(null != action) action();
                }
            );
        }
        // Setting a button always makes it visible.
        this.ShowButton(type);
        return this;
    }
    /// <summary>
    /// ボタンの表示
    /// </summary>
    /// <param name="type">Type.</param>
    public Pop_MessageWindow ShowButton(ButtonType type)
    {
        if(type == ButtonType.ALL)
        {
            foreach(ButtonType t in TypeForEach)
            {
                ShowButton(t);
            }
            return this;
        }
        this.buttons[(int)type].gameObject.SetActive(true);
        return this;
    }
    /// <summary>
    /// ボタンの非表示
    /// </summary>
    /// <param name="type">Type.</param>
    public Pop_MessageWindow HideButton(ButtonType type)
    {
        if(type == ButtonType.ALL)
        {
            foreach(ButtonType t in TypeForEach)
            {
                HideButton(t);
            }
            return this;
        }
        this.buttons[(int)type].gameObject.SetActive(false);
        return this;
    }

    /// <summary>
    /// チュートリアル用グラフィック帯の更新
    /// </summary>
    public void SetTutorialGrafics(string sprite_name, Vector2 size, Vector2 position, int anchor_top)
    {
        if( null != this.tutorialGraphics )
        {
            this.tutorialGraphics.spriteName = sprite_name;
            this.tutorialGraphics.width = (int)size.x;
            this.tutorialGraphics.height = (int)size.y;
            this.tutorialGraphics.transform.localPosition = position;
            this.tutorialGraphics.cachedGameObject.SetActive(true);

        }
        if( null != this.spriteBase )
        {
            // The top anchor offset of the base sprite follows anchor_top even when
            // tutorialGraphics is not assigned.
            this.spriteBase.topAnchor.absolute = anchor_top;
        }
    }

    /// <summary>
    /// ウィンドウを閉じる
    /// </summary>
    public void Close()
    {
        // After closing, all buttons are hidden again.
        base.Close();
        this.HideButton(ButtonType.ALL);
    }

    /// <summary>
    /// 下画面スタートのポジションに移動させる
    /// </summary>
    public void SetBottomPosition()
    {
        // The screen point uses half the screen width for x, and for y half the screen width plus
        // 128 scaled by screen width over normalized width. For example, with a screen width of
        // 1080 and a normalized width of 640, the scale is 1.6875 and the point is (540, 756)
        // before conversion to world space.
        float aspectRatio = (float)AspectLayout.ScreenWidth / AspectLayout.NormalizedWidth;
        Vector3 pos = main.Instance.main_camera.ScreenToWorldPoint(new Vector3(AspectLayout.ScreenWidth/2, AspectLayout.ScreenWidth/2 + 128*aspectRatio, 0f));
        this.transform.position = pos;
    }

    public void OffsetWindowPositionY(float _y)
    {
        // Shifts only the local y by _y; x and z are kept.
        this.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y+_y, transform.localPosition.z);
    }
    #endregion
}
