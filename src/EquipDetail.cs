/*
 * Drives an item detail panel with two status views, one for equipment and one for plain items,
 * plus a fixed set of action buttons. Awake wraps each entry of buttons in a ButtonConfig keyed by
 * ButtonType, so the list needs at least MAX (11) entries in enum order; null slots are allowed.
 * Init creates both views and AddButton configures a button. Each ChangeItem overload picks a
 * view, loads the item into it and re-applies every button, whose callbacks and disable texts read
 * the icon of whichever view is current.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.Assertions;
using System.Collections.Generic;

public class EquipDetail : MonoBehaviour
{
    public List<UIButton> buttons;

    public enum ButtonType
    {
        OK,
        YES,
        NO,
        FOUR_1,
        FOUR_2,
        FOUR_3,
        FOUR_4,
        FOUR_2_1,
        FOUR_2_2,
        FOUR_2_3,
        FOUR_2_4,
        MAX,
    }

    Dictionary<ButtonType, ButtonConfig> buttonConfig;

    Pop_ItemDetail parent;
    EquipDetailStatus equipStatus;
    EquipDetailStatus itemStatus;
    EquipDetailStatus _nowStatus;

    public bool _foldout { get; set; }

    /// <summary>
    /// Yields every ButtonType from OK up to, but not including, MAX.
    /// </summary>
    public IEnumerable<ButtonType> ButtonForeach
    {
        get
        {
            for (int i = 0; i < (int)ButtonType.MAX; i++)
            {
                yield return (ButtonType)i;
            }
            yield break;
        }
    }

    public EquipDetailStatus nowStatus
    {
        get { return _nowStatus; }
        private set
        {
            _nowStatus = value;
            // Assigning a status shows its view and hides the other one.
            equipStatus.gameObject.SetActive(value == equipStatus);
            itemStatus.gameObject.SetActive(value == itemStatus);
        }
    }

    void Awake()
    {
        buttonConfig = new Dictionary<ButtonType, ButtonConfig>();
        foreach (var type in ButtonForeach)
        {
            // Indexing throws if buttons is shorter than MAX.
            buttonConfig.Add(type, new ButtonConfig(buttons[(int)type]));
        }
    }

    void CreateStatus(bool isFlavor)
    {
        equipStatus = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Prefabs/Room/EquipDetailStatus")).GetComponent<EquipDetailStatus>();
        equipStatus.IconGenerate(new Vector3(0, 220, 0), 235);
        if (!isFlavor)
        {
            equipStatus.HideStory();
        }

        itemStatus = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Prefabs/Room/ItemDetailStatus")).GetComponent<EquipDetailStatus>();
        itemStatus.IconGenerate(new Vector3(0, 220, 0), 235);
    }

    public void Init(Pop_ItemDetail parent, bool isFlavor)
    {
        this.parent = parent;
        CreateStatus(isFlavor);
    }

    public void Close()
    {
        parent.Close();
    }

    public void AddButton(ButtonType type, string text, Action<EquipIcon> callback = null, Func<EquipIcon, string> disableText = null, SoundUtil.SE se = SoundUtil.SE.SE_NA)
    {
        EventDelegate f;
        if (callback != null)
        {
            f = new EventDelegate(() => { callback(nowStatus.icon); });
        }
        else
        {
            // Without a callback, the button closes the parent popup.
            f = new EventDelegate(Close);
        }

        if (disableText == null)
        {
            // The default checker returns null, which Apply treats as enabled.
            disableText = obj => { return null; };
        }
        buttonConfig[type].SetConfig(text, f, () => { return disableText(nowStatus.icon); }, se);

        // Before any ChangeItem, nowStatus is null and the checker would read its icon, so Apply
        // waits until ButtonUpdate.
        if (nowStatus != null)
        {
            buttonConfig[type].Apply();
        }
    }

    public void ChangeItem(ItemData.Row item)
    {
        nowStatus = itemStatus;
        nowStatus.Init(item.item_id);
        ButtonUpdate();
    }

    public void ChangeItem(ItemData.EquipData equip)
    {
        nowStatus = equipStatus;
        nowStatus.Init(equip.item_id);
        ButtonUpdate();
    }

    public void ChangeItem(ItemManager.ItemRow data)
    {
        if (data.getEquipData() != null)
        {
            // Rows that carry equip data use the equipment view; all others use the item view.
            nowStatus = equipStatus;
        }
        else
        {
            nowStatus = itemStatus;
        }
        nowStatus.Init(data, true);
        ButtonUpdate();
    }

    private void ButtonUpdate()
    {
        foreach (var config in buttonConfig)
        {
            config.Value.Apply();
        }
    }

    class ButtonConfig
    {
        string text;
        UIButton button;
        UILabel label;
        ButtonSound sound;
        Func<string> disableChecker;

        public ButtonConfig(UIButton btn)
        {
            // A null slot leaves button null, which turns SetConfig and Apply into no-ops.
            if (btn == null)
            {
                return;
            }

            this.button = btn;
            this.label = btn.GetComponentInChildren<UILabel>();
            this.sound = btn.GetComponent<ButtonSound>();
            // Buttons start hidden; only SetConfig shows them, and Apply skips hidden ones.
            btn.gameObject.SetActive(false);
        }

        public void SetConfig(string text, EventDelegate ed, Func<string> disableChecker, SoundUtil.SE se = SoundUtil.SE.SE_NA)
        {
            if (this.button == null)
            {
                return;
            }

            this.button.gameObject.SetActive(true);
            EventDelegate.Set(this.button.onClick, ed);
            this.text = text;
            this.disableChecker = disableChecker;
            if (null != sound && se != SoundUtil.SE.SE_NA)
            {
                sound.se_id = se;
            }
        }

        public void Apply()
        {
            if (button == null || !button.gameObject.activeSelf)
            {
                return;
            }
            // A non-null string disables the button and shows that reason as its label; null
            // restores the configured text.
            var disable = disableChecker();

            if (disable == null)
            {
                button.isEnabled = true;
                label.text = text;
            }
            else
            {
                button.isEnabled = false;
                label.text = disable;
            }
        }
    }
}
