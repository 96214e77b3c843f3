using System;
using System.Collections;
using System.Collections.Generic;
using Master;
using UnityEngine;

public class QuestSelect : MonoBehaviour
{
    Pop_AreaSelect parent;

    ScrollListLight scrollList;

    bool isDisposable;

    public UILabel questTitle;
    public UILabel questParams;
    public UIGrid itemGrid;

    public void Init(Pop_AreaSelect parent)
    {
        this.parent = parent;

        // The scroll height is 105 less than the parent view, placed 157 units down and anchored
        // to the top.
        var maxHeight = parent.scrollList.GetViewHeight();

        scrollList = ScrollListGenerator.Generate(
                gameObject, new Vector2(600f, maxHeight - 105f), new Vector2(0, -157),
                1f, ResizeAnchor.Top);

        var questIds = new List<MasterId>(parent.parent.nowArea.quest_ids);
        // The area's quest ids are reversed, so the last id is shown first.
        questIds.Reverse();

        scrollList.Init(questIds.Count, "QuestItem",
            (index, obj) =>
            {
                // Called for each row as it is built; quest is captured per row, so each button
                // opens its own quest.
                var quest = QuestData.getRowData(questIds[index].rawString);
                obj.GetComponent<QuestItem>().Set(quest);

                EventDelegate.Set(obj.GetComponent<QuestItem>().button.onClick, () =>
                {
                    QuestButton(quest);
                });
            },
            () =>
            {
                // After Dispose starts, the list must not be scrolled again, or the closing scroll
                // would be undone.
                if (isDisposable)
                {
                    return;
                }
                // Offsets the list by 124 units per quest before scrolling to the top.
                var addPos = 124f * questIds.Count;
                scrollList.AddScrollPosition(addPos);
                scrollList.ScrollToTop();
            });
    }

    public void Dispose()
    {
        isDisposable = true;
        StartCoroutine(DisposeCoroutine());
    }

    private IEnumerator DisposeCoroutine()
    {
        var obj = new GameObject();
        scrollList.ListBreak(obj.transform, true);
        // Scrolls 30 units past the end so the list slides off the screen.
        scrollList.ScrollToLast(scrollList.GetViewHeight() + 30f);

        var target = scrollList.view.GetComponent<SpringPanel>().target.y;
        var tf = scrollList.view.transform;
        // Waits until the spring is within 30 units of its target, then removes this object.
        while (Mathf.Abs(tf.localPosition.y - target) > 30f)
        {
            yield return null;
        }
        Destroy(gameObject);
    }

    void QuestButton(QuestData.Row quest)
    {
        // The detail panel is filled and the quest chosen only through the callback of the meat
        // window.
        var callback = new Action(() => { DetailSet(quest); parent.ChoiceQuest(quest); });

        ItemManager.OpenMeatEatWindow(quest.use_meat, callback);
    }

    public void GoButton()
    {
        parent.GotoQuest();
    }

    public void BackButton()
    {
        parent.BackButton();
    }

    void DetailSet(QuestData.Row quest)
    {
        var level = quest.level;
        // The drop field looks like "[3,7,9]"; empty entries are dropped, so "[]" gives no icons.
        var dropItem = quest.drop_item.Trim(new[] { '[', ']' }).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        Transform trans = itemGrid.transform;
        // Clears the icons from the previous quest before adding the new ones.
        foreach (Transform tran in trans)
        {
            Destroy(tran.gameObject);
        }

        // This reuses level as the loop index; the displayed level reads quest.level directly.
        for (level = 0; level < dropItem.Length; level++)
        {
            var icon = EquipIcon.Generate(trans, Vector3.zero, 75,isLabel:false);
            var item = ItemData.getRowData(int.Parse(dropItem[level]));

            // An item the player has not yet got from this quest shows as a question mark with no
            // detail popup.
            if (FlagManager.Quest.IsItemGetFlag(quest, item.item_id))
            {
                icon.ShowItem(item.item_id, false);
                icon.Init(
                    delegate
                    {
                        Pop_ItemDetail.PopupFromPopup(parent).Init_Library(new[] { ItemData.getRowData(icon.nowMaster.item_id) });
                    },
                    delegate
                    {
                        Pop_ItemDetail.PopupFromPopup(parent).Init_Library(new[] { ItemData.getRowData(icon.nowMaster.item_id) });
                    });
            }
            else
            {
                icon.ShowQuestion(item.item_id, false);
            }
        }
        itemGrid.repositionNow = true;

        questTitle.text = quest.quest_name;
        questParams.text = string.Format(
            "レベル {0}\nターン {1}\n　 {2}体",
            quest.level, quest.total_turn, quest.monster_num + (0 < quest.boss ? 1 : 0));
    }
}
