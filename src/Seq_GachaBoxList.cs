/*
 * Shows the gacha boxes as a scroll list, one row per entry of the box list held by the
 * NwCmdGachaGetBoxList command. That command is executed by the gacha menu before it offers the
 * box list button.
 */
using UnityEngine;
using System.Collections.Generic;


public class Seq_GachaBoxList : SeqBase
{
    public Transform buttonBase;

    protected override void Awake()
    {
        base.Awake();
        main.Instance.ShowTopStatus(false , "ガチャBOX");
        main.Instance.ShowBackGround(true , null , "H014" , null , null);
        main.Instance.ShowBottomMenu();
        main.Instance.ShowWebViewBackGround2();
        main.Instance.ShowGachaMonster();

        List<NwCmdGachaGetBoxList.BoxInfo> list = NwManager.Instance.GetCmd<NwCmdGachaGetBoxList>().boxList;

        // The scroll height is the room layout height minus 120 and 180, with the width fixed at
        // 620.
        Vector2 scroll_area_size = new Vector2(620, AspectLayout.getRoomLayoutHeight(false, true, true) - 120 - 180);
        ScrollListLight scroll = ScrollListGenerator.Generate(
            buttonBase.gameObject,
            scroll_area_size,
			new Vector2(-10,-90),
            AspectLayout.CompareAspectFromArea((int)scroll_area_size.y),
            ResizeAnchor.Top
        );

        // Rows are filled on demand by index, with the item row data plus the remaining and total
        // counts.
        scroll.Init(list.Count, "GachaBoxListItem", delegate (int index, GameObject obj)
        {
            GachaBoxListItem item = obj.GetComponent<GachaBoxListItem>();
                NwCmdGachaGetBoxList.BoxInfo boxinfo=list[index];
            item.Set(ItemData.getRowData(boxinfo.item_id), boxinfo.remain_count, boxinfo.total_count);
        });
    }
}
