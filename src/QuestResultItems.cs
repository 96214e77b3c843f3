/*
 * Result page that reveals newly obtained items from treasure boxes. Start builds one
 * ResultItemBox per treasure, up to the grid's child count, each with a hidden icon at zero scale.
 * It also sets box sprites from ItemManager's new-item list and requests icon textures early. Init
 * binds each icon to a detail popup and its item, then BoxOpen opens the boxes one by one, popping
 * each icon upward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestResultItems : QuestResultParts
{
    private const float PopItemPos = 200f;

    public UIGrid treasureGrid;
    List<ResultItemBox> itemBox;

    public override Pop_QuestResult.Status status
    {
        get { return Pop_QuestResult.Status.Items; }
    }

    protected override void Start()
    {
        base.Start();
        itemBox = new List<ResultItemBox>();
        var objs = treasureGrid.GetChildList();

        for (var i = 0; i < objs.Count; i++)
        {
            if (i >= parent.heroState.treasure_list.Count)
            {
                objs[i].gameObject.SetActive(false);
                continue;
            }

            ResultItemBox box = new ResultItemBox();
            box.box = objs[i].GetComponent<UISprite>();
            box.item = EquipIcon.Generate(objs[i], Vector3.zero, 100, false);
            box.itemTF = box.item.transform;
            // Zero x and y scale lets MoveScale grow the icon to full size as its box opens.
            box.itemTF.localScale = new Vector3(0, 0, 1f);
            box.itemTF.gameObject.SetActive(false);
            itemBox.Add(box);
        }
        treasureGrid.Reposition();

        // Box i pairs with new-item entry i, so the list needs at least as many entries as there
        // are boxes.
        var list = ItemManager.getNewItemList();

        for (int i = 0; i < itemBox.Count; ++i)
        {
            var b = itemBox[i];
            var m = list[i].getItemData();

            b.box.spriteName = GetItemIconManager.Instance.GetTreasureBoxSpriteName(m, false);

            var t = "icon_" + m.icon_spr_name;
            // The empty callback only requests the icon texture ahead of display.
            CardDataLoaderManager.Instance.GetTexture(t, tex => { });
        }
    }

    public override void Init()
    {
        var itemList = ItemManager.getNewItemList();
        for (int i = 0; i < itemBox.Count; ++i)
        {
            // Copies i so each closure opens the popup at its own index rather than the loop's
            // final value.
            var int_i = i;
            var b = itemBox[i];
            var m = itemList[i];
            b.item.Init(
                        delegate
                        {
                            Pop_ItemDetail.PopupFromPopup(parent)
                                .Init_CheckStatus(int_i, itemList.ToArray());
                        });
            b.item.ShowManagedItem(m, m.IsNew());
        }
        // Cleared before the boxes open, and cleared again when BoxOpen ends.
        IsWait = false;

        StartCoroutine(BoxOpen());
    }

    IEnumerator BoxOpen()
    {
        for (int i = 0; i < itemBox.Count; ++i)
        {
            SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se009);
            var box = itemBox[i];
            box.box.spriteName = GetItemIconManager.Instance.GetTreasureBoxSpriteName(box.item.nowMaster, true);
            // Each box moves its icon up by PopItemPos over 20 steps and scales it to full size
            // over 10, then waits 10 frames before the next box.
            StartCoroutine(IEnums.MovePosition(box.itemTF, new Vector3(0, PopItemPos, 0), 20));
            StartCoroutine(IEnums.MoveScale(box.itemTF, new Vector3(1f, 1f, 1f), 10));
            yield return StartCoroutine(IEnums.WaitFrame(10, () => { }));
        }
        IsWait = false;
        yield break;
    }
    class ResultItemBox
    {
        public UISprite box;
        public Transform itemTF;
        public EquipIcon item;
    }
}
