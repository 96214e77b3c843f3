/*
 * Item result popup that clears the item grid down to its Item01 entry, left hidden, and runs the
 * caller's action on confirm.
 */
using System;
using UnityEngine;

public class Pop_WindowResultSinanSuccessItem : SeqPopup
{
	protected override void Start () 
	{
		base.Start();
	}
	
	protected override void Update () 
	{
		base.Update();
	}

	public void Init(System.Action on_confirm)
	{
		var window = Util.Find(gameObject, "Window");

		var item_root = Util.Find(window, "ItemScrollView");
		var item_table = Util.Find(item_root, "Grid");
		GameObject item_base = null;
		// Destroy takes effect only at the end of the frame, so childCount and the indexes stay
		// the same through this loop; Item01 is kept but is also hidden.
		for (int i=0; i<item_table.transform.childCount; ++i)
		{
			var child = item_table.transform.GetChild(i).gameObject;
			child.SetActive(false);

			if (child.name != "Item01")
			{
				GameObject.Destroy(child);
			}
			else
			{
				item_base = child;
			}
		}
		
		UI_Utils.SetButton(window, "button_confirm", ()=>{
			UI_Utils.SetButton(window, "button_confirm", null);
			if (on_confirm != null)
				on_confirm();
			Close();
		});
	}
}
