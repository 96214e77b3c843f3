/*
 * Offers eight buttons, enhance or evolve for each of four equipment kinds, and routes each one to
 * the equipment box limited to that kind. The static EquipEnhance and EquipEvolution set up the
 * box with a title, a gray-out list and tap handlers. A tap opens the matching upgrade screen for
 * the chosen item, and a long press shows its details. A debug button grants one random equipment
 * item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Seq_EquipUpgradeMenu : SeqBase
{
    public UIGrid buttonGrid;

    /// <summary>
    /// The order must match kinds in ButtonEvent: indices 0 to 3 are weapon, shield, armor and
    /// helm.
    /// </summary>
    static readonly string[] text_head = new string[] { "剣", "盾", "鎧", "兜" };
    static readonly string[] text_tail = new string[] { "を強化する", "を進化させる" };

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        GameObject bottonPrefab = UnityEngine.Resources.Load<GameObject>("Prefabs/UI_Scroll/EquipUpgradeMenuButtonItem");

        // 4 heads times 2 tails gives 8 buttons.
        for (int i = 0; i < text_head.Length * text_tail.Length; i++)
        {
            ButtonItem buttonItem = (Instantiate(bottonPrefab) as GameObject).GetComponent<ButtonItem>();
            buttonGrid.AddChild(buttonItem.transform);
            buttonItem.transform.localScale = Vector3.one;

            // i/2 picks the kind and i%2 the action; for example, i=5 gives equipType 2 (armor)
            // and upgradeType 1 (evolve). Both are loop-body locals, so each closure keeps its own
            // pair.
            int equipType = i / 2;
            int upgradeType = i % 2;
            buttonItem.Set(text_head[equipType] + text_tail[upgradeType], () => { ButtonEvent(equipType, upgradeType); });
        }

        main.Instance.ShowTopStatus(false, "装備強化");
        main.Instance.ShowBackGround(true, "今日は何の用や？", "H014");
    }

    public override void BackButton()
    {
        ChangeSequence("KoARoom");
    }

    void ButtonEvent(int equipType, int upgradeType)
    {
        ItemData.ITEM_KIND[] kinds = new ItemData.ITEM_KIND[] { ItemData.ITEM_KIND.EQ_WEAPON, ItemData.ITEM_KIND.EQ_SHIELD, ItemData.ITEM_KIND.EQ_ARMOR, ItemData.ITEM_KIND.EQ_HELM };
        ItemData.ITEM_KIND kind = kinds[equipType];
        if (upgradeType == 0)
        {
            EquipEnhance(kind);
        }
        else
        {
            EquipEvolution(kind);
        }
    }

    public static void EquipEnhance(ItemData.ITEM_KIND kind)
    {
        // Static, so it acts on whatever sequence is current. After ChangeSequence, CurSeq is the
        // box, which is why the component is fetched from it.
        SequenceManager.Instance.CurSeq.ChangeSequence("EquipBox");
        Seq_EquipBox script = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipBox>();
        script.SetBackSequence("EquipUpgradeMenu");	// by name, as an enhance's result leaves the history behind
        script.InitSceneTitle("装備合成");
        script.InitNonTabMode(kind, "強化する装備を\n選びなはれ！");
        script.InitIconButton((Seq_EquipBox.IconData icon) => {
            SequenceManager.Instance.CurSeq.ChangeSequence("EquipEnhance");
            Seq_EquipEnhance seq = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipEnhance>();
            seq.Init(Seq_EquipEnhance.BACK_SEQ.EQUIP_UPGRADE, icon.data);
        },
       (Seq_EquipBox.IconData icon) => {
            Pop_ItemDetail.PopupFromSeqBase().Init_CheckStatus(new ItemManager.ItemRow[] { icon.data });
        });

        List<ItemManager.ItemRow> list = new List<ItemManager.ItemRow>();
        foreach (ItemManager.ItemRow item in ItemManager.getEquipList())
        {
            // Items already at maximum level are grayed out in the enhance box.
            if (item.IsMaxLevel())
            {
                list.Add(item);
            }
        }
        script.InitGrayItemList(list);
    }

    public static void EquipEvolution(ItemData.ITEM_KIND kind)
    {
        SequenceManager.Instance.CurSeq.ChangeSequence("EquipBox");
        Seq_EquipBox script = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipBox>();
        script.SetBackSequence("EquipUpgradeMenu");
        script.InitSceneTitle("進化合成");
        script.InitNonTabMode(kind, "進化させる装備を\n選びなはれ！");
        List<ItemManager.ItemRow> list = new List<ItemManager.ItemRow>();
        foreach (ItemManager.ItemRow item in ItemManager.getEquipList())
        {
            // Items with no next evolution stage are grayed out in the evolution box.
            if (item.EvolNextItem() == null)
            {
                list.Add(item);
            }
        }
        script.InitGrayItemList(list);
        script.InitIconButton((Seq_EquipBox.IconData icon) => {
            SequenceManager.Instance.CurSeq.ChangeSequence("EquipEvolution");
            Seq_EquipEvolution seq = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipEvolution>();
            seq.Init(Seq_EquipEvolution.BACK_SEQ.EQUIP_UPGRADE, icon.data);
        },
        (Seq_EquipBox.IconData icon) => {
            Pop_ItemDetail.PopupFromSeqBase().Init_CheckStatus(new ItemManager.ItemRow[] { icon.data });
        });
    }
    
    public void DebugButton() {
    	// 装備アイテムをランダムでもらえるだけ
    	int itemId = 0;
    	// Draws ids from 10000 to 49999, since Unity's int Random.Range excludes the maximum. It
    	// repeats until an id exists in any of the four equipment tables, then adds one of that
    	// item and saves.
    	do {
    		itemId = UnityEngine.Random.Range(10000,50000);
    	} while (ItemData.getArmsData(itemId) == null &&
			     ItemData.getArmorData(itemId) == null &&
    	         ItemData.getShieldData(itemId) == null &&
    	         ItemData.getHelmData(itemId) == null);
    	     
    	ItemManager.addItem(itemId,1);
    	SaveDataManager.saveStatus();
    }
    
}
