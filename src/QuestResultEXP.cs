/*
 * Result page showing experience, medals, orbs, any first-clear area bonus and treasure boxes,
 * with two walking hero models. Start fills the format-string labels from parent.heroState and
 * trims the treasure grid. Init shows the quest-clear banner after one second and clears IsWait
 * after two.
 */
using System;
using UnityEngine;

public class QuestResultEXP : QuestResultParts
{
    public GameObject questClear;
    public Transform yuusyaTF;
    public Transform sinanTF;

    public UILabel message2;
    public UILabel message4;

    public UIGrid treasureGrid;
    public UILabel bonus;

    public override Pop_QuestResult.Status status
    {
        get { return Pop_QuestResult.Status.Result; }
    }

    protected override void Start()
    {
        base.Start();

        questClear.SetActive(false);
        var objs = treasureGrid.GetChildList();

        // The labels' own text serves as the format, so it must already hold {0} and {1}
        // placeholders.
        message2.text = string.Format(message2.text, parent.heroState.exp, parent.heroState.medalCount);
        message4.text = string.Format(message4.text, HeroData.userData.name, parent.heroState.orbCount);

        bonus.gameObject.SetActive(false);
        if (parent.IsFirstClear)
        {
            var quest = parent.parent.nowQuest;
            // areabonus_item is read as a bracketed single number such as "[501]"; -1 means no
            // bonus, and non-numeric text makes int.Parse throw.
            var bonusID = int.Parse(quest.areabonus_item.Trim(new[] { '[', ']' }));
            var bonusCnt = quest.count;
            if (bonusID != -1)
            {
                bonus.gameObject.SetActive(true);
                bonus.text = string.Format("{0}{1}", ItemData.getRowData(bonusID).item_name, bonusCnt);
            }
        }
        // Grid children beyond the treasure count are destroyed; treasures beyond the grid's child
        // count get no box.
        for (var i = 0; i < objs.Count; i++)
        {
            if (i >= parent.heroState.treasure_list.Count)
            {
                Destroy(objs[i].gameObject);
                continue;
            }

            var obj = objs[i];
            var spr = obj.GetComponent<UISprite>();
            var treasure = parent.heroState.treasure_list[i];
            var item = ItemData.getRowData(treasure.item_id);
            spr.spriteName = GetItemIconManager.Instance.GetTreasureBoxSpriteName(item, false);
        }

        var model = ModelManager.Generate("H002", yuusyaTF);

        model.slope = Quaternion.AngleAxis(-5, Vector3.right);
        model.rot = Quaternion.AngleAxis(180, Vector3.up);
        model.scale = new Vector3(65f, 65f, 65f);
        model.StartAnim(ModelAnim.Walk);
        // The equipment setup is applied only to the first model.
        model.equipCtrl.Init(true);

        model = ModelManager.Generate("H001", sinanTF);
        model.slope = Quaternion.AngleAxis(-5, Vector3.right);
        model.rot = Quaternion.AngleAxis(180, Vector3.up);
        model.scale = new Vector3(65f, 65f, 65f);
        model.StartAnim(ModelAnim.Walk);
    }

    public override void Init()
    {
        StartCoroutine(IEnums.WaitTime(1f, delegate
        {
            questClear.SetActive(true);
        }));
        StartCoroutine(IEnums.WaitTime(2f, delegate
        {
            IsWait = false;
        }));
    }
}
