/*
 * Name-entry popup. Its input starts from the stored hero name, and a validator rejects square
 * brackets. PopupForeground opens it above the current popup, or above the sequence base when
 * there is none. It then fills in the title and message and hooks the OK button to the caller's
 * callback.
 */
using UnityEngine;

public class Pop_NameEntry : SeqPopup
{
    public UIInput input;
    public UILabel myName;
    public UIButton okButton;

    public UILabel title;
    public UILabel massage;

    static UIInput.OnValidate onValidate = (string text, int index, char ch ) =>
    {
        if ( ch == '[' || ch == ']' )
        {
            // Returning '\0' rejects the character, so typing "[a]" yields "a".
            return '\0';
        }
        return ch;
    };

    protected override void Start()
    {
        base.Start();

        input.onValidate = onValidate;
        input.defaultText = "ジャン";
        input.value = HeroData.userData.name;
        myName.text = HeroData.userData.name;
    }

    /// <summary>
    /// 名前の変更
    /// </summary>
    public void ChangeHeroName()
    {
        // The name is copied from the myName label, not from the input, so the label must already
        // hold the edited text.
        HeroData.userData.name = myName.text;
    }

    /// <summary>
    /// 前面専用Popup表示
    /// </summary>
    /// <returns></returns>
    public static Pop_NameEntry PopupForeground( string title, string message, System.Action<Pop_NameEntry> okCallback )
    {
        if ( SequenceManager.Instance.CurPopup )
        {
            SequenceManager.Instance.OpenPopupFromPopup( "NameEntry", Vector3.zero, SequenceManager.Instance.CurPopup );
        }
        else
        {
            SequenceManager.Instance.OpenPopupFromSeqBase( "NameEntry", Vector3.zero );
        }

        // Relies on the popup just opened having become CurPopup.
        var rtn = SequenceManager.Instance.CurPopup as Pop_NameEntry;
        rtn.title.text = title;
        rtn.massage.text = message;
        // The callback is added to onClick on every call and receives the popup, so the caller can
        // read its fields.
        EventDelegate.Add( rtn.okButton.onClick, 
            new EventDelegate.Callback( () =>
            {
                okCallback(rtn);
            }));
        return rtn;
    }
}
