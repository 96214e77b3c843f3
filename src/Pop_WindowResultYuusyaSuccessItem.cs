/*
 * Item result popup that leaves only a hidden Item01 in the grid and runs the caller's action once
 * on confirm.
 */
using System;
using UnityEngine;

public class Pop_WindowResultYuusyaSuccessItem : SeqPopup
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
		// Every child is hidden and all but Item01 are destroyed at the end of the frame, so the
		// index loop over childCount still visits each child.
		for (int i=0; i<item_table.transform.childCount; ++i)
		{
			var child = item_table.transform.GetChild(i).gameObject;
			child.SetActive(false);

			if (child.name == "Item01")
				continue;

			GameObject.Destroy(child);
		}
		
		UI_Utils.SetButton(window, "button_confirm", ()=>{
			UI_Utils.SetButton(window, "button_confirm", null);
			if (on_confirm != null)
				on_confirm();
			Close();
		});
	}
}
