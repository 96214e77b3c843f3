/*
 * Asks the player whether to recover with a paid item, showing the icon and message for the given
 * type and passing the answer to the caller's actions.
 */
using UnityEngine;
using System;

public class Pop_WindowPayItems : SeqPopup
{
    /// <summary>
    /// Values index both arrays below, so ONIGIRI and HEART must stay 0 and 1 and match the order
    /// of the entries in message and icon.
    /// </summary>
    public enum E_TYPE
    {
        NONE = -1,

        ONIGIRI = 0,
        HEART   = 1,

        MAX
    }
    private string[] message = new string[]
    {
        "探索に必要なおにぎりが足りません。\n課金アイテムで回復しますか？",
        "このままでは探索に失敗してしまいます。\n課金アイテムで回復しますか？",
    };

    private string[] icon = new string[]
    {
        "Item_Onigiri",
        "Item_Heart",
    };

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

    public void Init(
        E_TYPE type,
        Action yes, Action no)
    {
        // NONE, MAX or any other value would index outside the arrays, so it is treated as No and
        // the popup closes.
        if (type != E_TYPE.ONIGIRI &&
            type != E_TYPE.HEART)
        {
            if (no != null)
                no();

            Close();
            return;
        }

        GameObject window = gameObject;

        // アイコン
        var go = Util.Find(window, "sprite_icon");
        go.SetActive(true);
        go.GetComponent<UISprite>().spriteName = icon[(int)type];
        UI_Utils.SetLabel(window, "message", string.Format("{0}", message[(int)type]));

		// Both buttons run their action, if one was given, before closing.
		UI_Utils.SetButton(window, "button_yes", () => {
			if (yes != null)
				yes();
			Close();
		});
		UI_Utils.SetButton(window, "button_no", () => {
			if (no != null)
				no();
			Close();
		});
    }
}
