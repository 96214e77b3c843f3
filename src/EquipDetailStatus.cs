/*
 * Shows one item's details: its icon, plus the name and description from the item master. icon
 * must be set, by IconGenerate or beforehand, before either Init is called.
 */
using UnityEngine;

/// <summary>
/// アイテム詳細のステータス表示。アイコン、名前、説明文を出す。
/// </summary>
public class EquipDetailStatus : MonoBehaviour
{
	public EquipIcon icon;
	public UILabel itemName;
	public UILabel comment;
	public GameObject story;

	public void IconGenerate(Vector3 position, int size)
	{
		icon = EquipIcon.Generate(transform, position, size);
	}

	public void HideStory()
	{
		story.SetActive(false);
	}

	public void Init(int item_id)
	{
		icon.ShowItem(item_id, false);
		SetText(ItemData.getRowData(item_id));
	}

	public void Init(ItemManager.ItemRow data, bool isNew)
	{
		// The new mark shows only when the caller asks for it and the item itself is still new.
		icon.ShowManagedItem(data, isNew && data.IsNew());
		SetText(ItemData.getRowData(data.item_id));
	}

	void SetText(ItemData.Row row)
	{
		itemName.text = row.item_name;
		comment.text = row.comment;
	}
}
