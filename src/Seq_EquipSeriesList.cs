/*
 * Lists equipment series in a scroll view and marks which ones are known. Tapping an entry equips
 * its weapon, armor, shield and helmet together, saves, plays a sound and goes back. This happens
 * only when all four pieces and their row data exist; otherwise the tap does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Seq_EquipSeriesList : SeqBase
{
	public Transform buttonBase;
	
	protected override void Awake()
	{
		base.Awake();
		
		main.Instance.ShowTopStatus(false, "シリーズボーナス");
		main.Instance.ShowBackGround(true, null, "H014");
		main.Instance.ShowBottomMenu();
		main.Instance.ShowWebViewBackGround2();
		main.Instance.ShowGachaMonster();

		List<ItemManager.ItemSeries> seriesList = ItemManager.GetSeriesList();
		List<int> known_series = ItemManager.KnownSeriesIds();

		// The list height is the room layout height minus 240.
		Vector2 listSize = new Vector2(620f, AspectLayout.getRoomLayoutHeight(false, true, true) - 300 + 60);
		ScrollListLight scrollList = ScrollListGenerator.Generate(buttonBase.gameObject, listSize, new Vector2(-10, -60), AspectLayout.CompareAspectFromArea((int)listSize.y), ResizeAnchor.Top);
		scrollList.Init(seriesList.Count, "EquipSeriesListItem",
		                (index, obj) => {
							EquipSeriesListItem script = obj.GetComponent<EquipSeriesListItem>();
			            	script.Set(seriesList[index], known_series.Contains (seriesList[index].series_id),
			                           (ItemManager.ItemSeries series) => {
										if (series.weapon != null && series.weapon.row_data != null &&
											series.armor  != null && series.armor.row_data != null &&
											series.shield != null && series.shield.row_data != null &&
											series.helmet != null && series.helmet.row_data != null)
										{
											ItemManager.setEquippingItem(series.weapon.row_data);
											ItemManager.setEquippingItem(series.armor.row_data);
											ItemManager.setEquippingItem(series.shield.row_data);
											ItemManager.setEquippingItem(series.helmet.row_data);
											SaveDataManager.saveStatus();
											SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se033);
											TouchBack();
										}
			            	});
		                });
	}
	
}
