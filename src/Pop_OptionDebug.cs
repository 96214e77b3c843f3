/*
 * Debug options popup. Init wires a close button and three actions: finish every tutorial, jump to
 * the ending, and toggle the enemy one-hit flag. Each action runs through
 * main.Instance.DelayAction and closes the popup first.
 */
using UnityEngine;

public class Pop_OptionDebug : SeqPopup
{
    /// <summary>
    /// Static, so its value outlives the popup and is shared by every instance.
    /// </summary>
    public static bool is_monster_1hit_down = false;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        this.Init();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    void Init()
    {
        var go = this.gameObject;
        UI_Utils.SetButton( go, "ButtonClose/Button", () =>
        {
            Debug.Log( "cancel" );
            StartCoroutine( main.Instance.DelayAction( () =>
            {
                this.Close();
            } ) );
        } );
        UI_Utils.SetButton( go, "01_Button", () =>
        {
            StartCoroutine( main.Instance.DelayAction( () =>
            {
                this.Close();
                FlagManager.SetOtherFlag( OtherFlagList.TutorialFinished, true );
                TutorialManager.Instance.AllFinishTutorialDebug();
            } ) );
        } );
        UI_Utils.SetButton( go, "02_Button", () =>
        {
            StartCoroutine( main.Instance.DelayAction( () =>
            {
                this.Close();
                main.Instance.ShowTopStatus( false );
                main.Instance.ShowBottomMenu( false );
                main.Instance.HideBackGropund();
                main.Instance.ToEnding(false);
            } ) );
        } );
        // The label names what the button will do: "無効" (disable) while the flag is on. It is
        // written only in Init, which is enough because pressing the button closes the popup.
        UI_Utils.SetLabel( go, "03_Button/Image/Label", string.Format( "敵一撃死を{0}にする", is_monster_1hit_down ? "無効" : "有効" ) );
        UI_Utils.SetButton( go, "03_Button", () =>
        {
            StartCoroutine( main.Instance.DelayAction( () =>
            {
                this.Close();
                // The flag is flipped only after Close, inside the delayed action.
                is_monster_1hit_down = !is_monster_1hit_down;
            } ) );
        } );
    }
}
