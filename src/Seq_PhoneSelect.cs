/*
 * Builds a scroll list with one button for each character whose phone call is open, showing the
 * character's name, icon and new marker.
 */
using UnityEngine;
using System.Collections.Generic;

public class Seq_PhoneSelect : SeqBase {
	public Transform buttonBase;

	List<CharacterData.PhoneData>	dataList;

	protected override void Awake()
	{
		base.Awake();

		dataList = CharacterData.getOpenPhoneList();
		var areaSize = new Vector2(620, AspectLayout.getRoomLayoutHeight(landscape:false) - 120);
		var list = ScrollListGenerator.Generate(buttonBase.gameObject, areaSize, new Vector2(-10, -10), AspectLayout.CompareAspectFromArea((int)areaSize.y));
		list.Init(dataList.Count, "PhoneSelectButtonItem", (int index, GameObject obj)=>{
			var item = obj.GetComponent<ButtonItem>();
			var data = dataList[index];
			// Choosing a character sets its call as the starting event, clears its new flag and
			// opens the Phone sequence; the icon name pads graphic_2d_id to two digits, so 3
			// becomes 03.
			item.Set( data.character.character_name,delegate {
				EventData.SetStartingEvent(data.phone, false);
				data.newFlg = false;
				ChangeSequence("Phone");
			}, data.newFlg, string.Format("phone_icon{0:D2}_DZ", data.character.graphic_2d_id), true );
		});

		main.Instance.ShowTopStatus(false, "対話キャラ選択");
		main.Instance.ShowBackGroundPhone();
		main.Instance.ShowBottomMenu();
	}
}
