/*
 * Opens Pop_ItemDetail over this popup in three setups: a library page for master item 10000, and
 * the first owned equipment with either four or two action buttons.
 */
using UnityEngine;

public class Pop_ItemDetailsTest : SeqPopup {

    public void ItemDetail() {
        Pop_ItemDetail pop = Pop_ItemDetail.PopupFromPopup(this);
        pop.Init_Library(new ItemData.Row[] {ItemData.getRowData(10000)});
    }

    public void FourButton() {
        Pop_ItemDetail pop = Pop_ItemDetail.PopupFromPopup(this);

        // The button types select the layout and the texts label the buttons; each button is added
        // with no handler and no sound.
        EquipDetail detail = pop.Init_NowStatus(new ItemManager.ItemRow[] { ItemManager.getEquipList()[0] });

        detail.AddButton(EquipDetail.ButtonType.FOUR_1, "装備する", null, null, SoundUtil.SE.SE_NA);
        detail.AddButton(EquipDetail.ButtonType.FOUR_2, "強化する", null, null, SoundUtil.SE.SE_NA);
        detail.AddButton(EquipDetail.ButtonType.FOUR_3, "進化させる", null, null, SoundUtil.SE.SE_NA);
        detail.AddButton(EquipDetail.ButtonType.FOUR_4, "売る", null, null, SoundUtil.SE.SE_NA);
    }

    public void TwoButton() {
        Pop_ItemDetail pop = Pop_ItemDetail.PopupFromPopup(this);

        EquipDetail detail = pop.Init_NowStatus(new ItemManager.ItemRow[] { ItemManager.getEquipList()[0] });

        detail.AddButton(EquipDetail.ButtonType.YES, "このアイテムを強化する", null, null, SoundUtil.SE.SE_NA);
        detail.AddButton(EquipDetail.ButtonType.NO, "やめとく", null, null, SoundUtil.SE.SE_NA);
    }
}
