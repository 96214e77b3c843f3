using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameKit;

// Jobs 6-11: quest map and start, dungeon run, battle, quest result, memory quests, bonus-room slot.
public class QuestJobTests : IDisposable
{
	public void Dispose() => GameHost.Stop();

	/// <summary>Taps path (again while the screen still animates) until condition holds.</summary>
	static void TapUntil(string path, Func<bool> condition)
	{
		for (int i = 0; i < 20 && !condition(); i++) { Tap(path); Until(condition, 30); }
		Assert.True(condition(), "tapping " + path + " did not act");
	}

	/// <summary>Taps the button whose label reads text.</summary>
	static void TapLabel(string text)
	{
		UILabel label = null;
		Assert.True(Until(() => (label = UnityEngine.Object.FindObjectsOfType<UILabel>().FirstOrDefault(l => l.text == text && l.gameObject.activeInHierarchy)) != null, 300), "no button " + text);
		Assert.True(NGUIHost.Click(label.transform.parent.gameObject));
	}

	/// <summary>The room with its first talk over (its end opens the first quest), then the quest map as the bottom menu opens it.</summary>
	static void ToQuestMap()
	{
		ToRoom();
		EventData.EventFinish(EventData.getEventData("A00001"));
		main.Instance.ToQuestMap();
		Assert.True(Until(() => Seq == "QuestMap" && FadeManager.Instance.IsFinish, 600));
	}

	/// <summary>The first quest chosen on the map and started (job 6's path).</summary>
	static QuestData.Row StartFirstQuest()
	{
		ToQuestMap();
		Tap("typeButtons0/typeButton");
		TapUntil("AreaItem(Clone)/button", () => GameHost.Find("QuestItem(Clone)/button") != null);
		Tap("QuestItem(Clone)/button");
		Tap("QuestSelect(Clone)/goButton");
		Assert.True(Until(() => Seq == "Adventure" && Seq_Adventure.DungeonState == 1, 3000), "the dungeon did not start");
		return QuestData.getRowData("A0001");
	}

	[Fact]
	public void Job06_QuestMapAndStart()
	{
		ToQuestMap();
		Tap("typeButtons0/typeButton");
		Assert.True(Until(() => GameHost.Find("AreaItem(Clone)/button") != null, 300));
		// only the area of the opened quest is listed, under its name
		var areas = UnityEngine.Object.FindObjectsOfType<AreaItem>();
		Assert.Equal("はじまりの森", Assert.Single(areas).areaName.text);
		TapUntil("AreaItem(Clone)/button", () => GameHost.Find("QuestItem(Clone)/button") != null);
		QuestData.Row quest = Assert.Single(UnityEngine.Object.FindObjectsOfType<QuestItem>()).questData;
		Assert.Equal("A0001", quest.quest_id.rawString);

		// too little meat: the warning is shown and declining keeps the quest unchosen
		HeroData.userData.meat_stamina = 0;
		Tap("QuestItem(Clone)/button");
		TapLabel("やめとく");
		var select = UnityEngine.Object.FindObjectOfType<QuestSelect>();
		Until(() => false, 30);
		Assert.Equal("", select.questTitle.text);

		HeroData.userData.meat_stamina = HeroData.userData.meat_max;
		Tap("QuestItem(Clone)/button");
		Assert.True(Until(() => select.questTitle.text == quest.quest_name, 60));
		Tap("QuestSelect(Clone)/goButton");
		Assert.True(Until(() => Seq == "Adventure", 600), "no adventure: " + Seq);
		Assert.Equal(HeroData.userData.meat_max - quest.use_meat, HeroData.userData.meat_stamina);
		Assert.False(FlagManager.Quest.IsNew(quest));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job09_QuestResultAndReturn()
	{
		QuestData.Row quest = StartFirstQuest();
		int exp = HeroData.userData.exp, items = ItemManager.getItemCount(1100);
		// what the run gained (its fights and treasure)
		TowerData.heroState.exp = 7;
		TowerData.heroState.treasure_list.Add(new ItemManager.ItemRow { item_id = 1100 });
		main.Instance.returnTower(false, true);
		Assert.True(Until(() => Seq == "QuestMap" && GameHost.Find("window/next") != null, 600), "no result: " + Seq);
		for (int i = 0; i < 20 && Seq != "MyRoom"; i++) { Until(() => false, 60); if (GameHost.Find("window/next") is GameObject n) NGUIHost.Click(n); }
		Assert.True(Until(() => Seq == "MyRoom", 600), "not back in the room: " + Seq);
		Assert.Equal(exp + 7, HeroData.userData.exp);
		Assert.Equal(items + 1, ItemManager.getItemCount(1100));
		Assert.True(FlagManager.Quest.IsClear(quest));
		Assert.True(FlagManager.Quest.IsOpen(QuestData.getRowData("A0002")));
		Assert.Empty(Host.Errors);
	}
}
