using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameKit;

// Jobs 6, 8, 9, 10 and 11: quest map and start, battle, quest result and return, memory quests, the bonus-room slot (job 7 is DungeonTests.Job07_DungeonRun).
public class QuestJobTests : IDisposable
{
	public void Dispose() => GameHost.Stop();

	/// <summary>Taps path (again while the screen still animates) until condition holds.</summary>
	internal static void TapUntil(string path, Func<bool> condition)
	{
		for (int i = 0; i < 20 && !condition(); i++) { Tap(path); Until(condition, 30); }
		Assert.True(condition(), "tapping " + path + " did not act");
	}

	/// <summary>
	/// The first room's talk tapped through (its end opens the first quest), then the quest map from the bottom menu:
	/// the tutorial's quests come first, and its menu offers only the quest button.
	/// </summary>
	static void ToQuestMap()
	{
		ToRoom();
		TalkThrough("MyRoom");
		Tap("BottomMenu/questButton");
		Assert.True(Until(() => Seq == "QuestMap" && FadeManager.Instance.IsFinish, 600));
	}

	/// <summary>A new player's run of quest_id started as the quest map starts it, on a fixed random seed.</summary>
	static void StartRun(string quest_id, int seed = 1)
	{
		ToRoom();
		EnterRun(quest_id, seed);
	}

	/// <summary>A run of quest_id started from the room as the quest map starts it, on a fixed random seed.</summary>
	internal static void EnterRun(string quest_id, int seed)
	{
		Host.SetRandomSeed(seed);
		main.Instance.GotoTower(quest_id, true, false);
		Assert.True(Until(() => 1 == Seq_Adventure.DungeonState && FadeManager.Instance.IsFinish, 3000), "the dungeon did not start");
	}

	static bool MenuOpen => !BoostMenuWindowManager.IsDecide && GameHost.Find("WindowBoostMenu") != null;

	/// <summary>The fight's boost menu is open: its decide button attacks with the boost chosen (none by default).</summary>
	static void Attack()
	{
		Assert.True(Until(() => MenuOpen, 3000), "no boost menu");
		Host.Frame();	// its Start runs before a person can tap
		Tap("WindowBoostMenu/win_man/ButtonDecide");
	}

	/// <summary>Attacks each turn the boost menu opens until done holds.</summary>
	internal static void FightUntil(Func<bool> done, string what)
	{
		for (int i = 0; i < 20 && !done(); i++)
			if (Until(() => done() || MenuOpen, 3000) && !done()) Attack();
		Assert.True(done(), what);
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
		Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<Pop_SystemMessage>() == null, 60), "the warning stayed open");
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
	public void Job08_Battle()
	{
		StartRun("A0002");
		Assert.Equal(2, TowerHUD.towerHUD.GetNextMonsterType());	// the slime at 8 is next, not the golem at 20: a sword lights on the floor
		TowerData.heroState.swordCount = 5;	// swords picked up on the way
		DungeonTests.Draw(2, 5, 2, 4, 2, 3, 2, 2, 1, 1, 0, 0);	// four a step: a monster at 8, another at 16, the golem at the end (20)
		Assert.True(Until(() => GameHost.Find("WindowBoostMenu") != null, 3000), "no fight");
		EnemyData.Row first = EnemyData.getEnemyFromIndex(TowerData.heroState.encount_monster.monster);
		Tap("BoostSword/button_boost_Each/button0");	// the sword's counts open; 5 swords chosen
		TapUntil("BoostSword/button_boost_Each/button1", () => Seq_Adventure.Instance.selected_boost_count == 5);
		Assert.Equal(BoostButtonController3.KIND.SWORD, Seq_Adventure.Instance.selected_kind);
		Assert.Equal("剣を5個消費して小攻撃（相性OK！）", UnityEngine.Object.FindObjectOfType<BoostMenuWindowManager>().label_button.text);
		Assert.Equal("スライム", first.monster_name);	// weak against swords
		Attack();
		Assert.True(Until(() => TowerData.heroState.exp == first.exp, 3000), "the slime was not beaten");
		Assert.Contains(first.monster_id, Seq_MonsterLibrary.KnownMonsterIds());	// met: the monster library shows it
		Assert.Equal(0, TowerData.heroState.swordCount);	// the boost spent the swords

		FightUntil(() => TowerData.heroState.exp > first.exp, "the second monster was not beaten");	// plain attacks
		HeroData.userData.guts = 10;	// worn out before the golem: its first blow takes the rest
		Attack();
		Tap("WindowDungeonContinue/Buttons/01_No", 3000);	// no gems spent to go on: the run is lost
		Tap("WindowDungeonContinueNoConfirm/Buttons/02_Yes");
		Assert.True(Until(() => GameHost.Find("YuusyaQuestFailure") is GameObject f && f.activeInHierarchy, 600), "no defeat screen");
		Assert.Equal(0, HeroData.userData.guts);
		Assert.False(FlagManager.Quest.IsClear(QuestData.getRowData("A0002")));
		TapUntil("YuusyaQuestFailure", () => Seq == "MyRoom");

		main.Instance.GotoTower("A0001", true, false);	// the next run starts with the guts the equipment allows, full, and the guide moves
		Assert.True(Until(() => 1 == Seq_Adventure.DungeonState && FadeManager.Instance.IsFinish, 3000), "the dungeon did not start");
		Assert.Equal(HeroData.getMaxGuts(), HeroData.userData.guts_max);
		Assert.Equal(HeroData.userData.guts_max, HeroData.userData.guts);
		DungeonTests.Walk(2, 5, 2, 4);
		Assert.Equal(4, TeacherData.TeachPosY);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job09_QuestResultAndReturn()
	{
		StartRun("A0002", 20);	// the monsters drop meat and medals
		int exp = HeroData.userData.exp, level = HeroData.userData.level, meat = ItemManager.getItemCount(1100), medal = HeroData.userData.medal;
		DungeonTests.Draw(2, 5, 2, 4, 2, 3, 2, 2, 1, 1, 0, 0);
		FightUntil(() => Seq == "QuestMap", "the golem's defeat did not end the run");	// two monsters and the golem
		int gained = TowerData.heroState.exp, medals = TowerData.heroState.medalCount;
		var treasure = TowerData.heroState.treasure_list.Select(t => t.item_id).ToList();
		Assert.True(gained > 0 && treasure.Count > 0 && medals > 0);
		Assert.All(treasure, id => Assert.Equal(1100, id));	// only items go to the item box: medals and gems are counted
		Assert.True(Until(() => GameHost.Find("resultPage/message2")?.GetComponent<UILabel>().text == $"獲得経験値 {gained}　獲得メダル {medals}", 60), "the exp and medals not shown");
		TapUntil("window/next", () => GameHost.Find("itemPage/treasureGrid") is GameObject grid && grid.GetComponentsInChildren<EquipIcon>().Length == treasure.Count);	// the items got
		TapUntil("window/next", () => Seq == "MyRoom");	// the result pages: exp, level-up, items
		Assert.True(HeroData.userData.level > level);
		Assert.Equal(exp + gained, HeroData.userData.exp);
		Assert.Equal(medal + medals, HeroData.userData.medal);
		Assert.Equal(meat + treasure.Count, ItemManager.getItemCount(1100));
		Assert.True(FlagManager.Quest.IsClear(QuestData.getRowData("A0002")));
		Assert.True(FlagManager.Quest.IsOpen(QuestData.getRowData("A0003")));
		Assert.Equal("", SaveDataManager.checkUnderAdventure());

		// a run given up from the menu: the defeat screen, then the room; nothing cleared
		main.Instance.GotoTower("A0001", true, false);
		Assert.True(Until(() => 1 == Seq_Adventure.DungeonState && FadeManager.Instance.IsFinish, 3000));
		Tap("UnderHUDs/ButtonMenu");
		DungeonTests.TapButton("WindowDungeonMenu/Contents/02_exit");
		Assert.True(Until(() => GameHost.Find("WindowDungeonExit/Contents/01/Buttons/01_return") != null, 60));
		Assert.Null(GameHost.Find("debug_success") ?? GameHost.Find("debug_enemy_death"));	// debug buttons only in a debug build
		DungeonTests.TapButton("WindowDungeonExit/Contents/01/Buttons/01_return");
		TapUntil("YuusyaQuestFailure", () => Seq == "MyRoom");
		Assert.False(FlagManager.Quest.IsClear(QuestData.getRowData("A0001")));
		Assert.Equal("", SaveDataManager.checkUnderAdventure());
		Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
	}

	[Fact]
	public void Job11_BonusRoomSlot()
	{
		ToRoom();
		Host.SetRandomSeed(4);	// the first random room has a door on its bottom wall, a step away
		main.Instance.GotoTower("A0002", true, false);
		Assert.True(Until(() => 1 == Seq_Adventure.DungeonState && FadeManager.Instance.IsFinish, 3000), "the dungeon did not start");
		SlotManager.getSlot("A0002").failed = 0;	// the quest's slot table: every spin hits
		DungeonTests.Walk(2, 5, 3, 5);	// to the door: the slot spins for the next room
		Assert.True(SlotManager.Instance.IsFinished, "no spin");
		MapData.RoomKind[] reels = SlotManager.Instance.lot_result;
		Assert.True(reels[0] == reels[1] && reels[1] == reels[2], "a hit shows three matching reels");
		Assert.Equal(new[] { 3, 3 }, TowerData.towerData.GetMonsterTypes("A0002"));	// bow monsters: the sword and the book weigh nothing
		Assert.Contains(reels[0], new[] { MapData.RoomKind.BO_GUTS, MapData.RoomKind.BO_ORB, MapData.RoomKind.BO_BOW, MapData.RoomKind.BO_SHIELD, MapData.RoomKind.BO_HAZURE });
		Seq_Adventure.RoomData room = Seq_Adventure.CurrentRoom;	// the room takes the result
		Assert.Equal(reels[0], room.room_kind);
		Assert.True(Seq_Adventure.Instance.IsBonusRoom());
		var items = room.floor_panels.Where(p => 0 != p.item.item_id).Select(p => p.item.item_id).ToList();
		Assert.NotEmpty(items);
		Assert.All(items, id => Assert.Equal((int)SlotManager.Instance.GetLottedItemId(0), id));
		Assert.Empty(Host.Errors);
	}

	/// <summary>Taps the screen until the dungeon's talk window has closed.</summary>
	static void DungeonTalkThrough()
	{
		Assert.True(Until(() => GameHost.Find("WindowDungeonTalk") != null, 600), "no talk in the dungeon");
		Assert.True(Until(() => { Host.Click(Vector2.zero); return GameHost.Find("WindowDungeonTalk") == null; }, 3000), "the dungeon talk did not end");
	}

	[Fact]
	public void Job10_MemoryQuests()
	{
		ToRegisteredRoom();
		SettleRoom();
		QuestData.Row memory = QuestData.getRowData("E0001");
		FlagManager.Quest.QuestClear(QuestData.getRowData("A0003"));	// the tutorial's last quest cleared: its result talk opens the first memory quest
		EventData.EventFinish(EventData.getEventData("A00004"));
		Tap("BottomMenu/questButton");
		Tap("MemoryQuest/window/NextButton", 600);	// the map offers the memory quest first
		Assert.True(Until(() => Seq == "MyRoom", 600));
		Host.Frames(200);	// read before a tap: the talk stays the memory's, not the room's own
		Assert.Equal(new[] { "[000000]なにかを思い出しそうだ……。" }, TalkThrough("MyRoom"));	// its talk, then the confirmation
		int meat = HeroData.userData.meat_stamina;
		Tap("MemoryQuestConfirm/window/NextButton", 600);
		Assert.True(Until(() => Seq == "Adventure" && 1 == Seq_Adventure.DungeonState, 3000), "no memory dungeon: " + Seq);
		Assert.Equal(meat - memory.use_meat, HeroData.userData.meat_stamina);
		DungeonTalkThrough();	// the one met in the room talks
		Assert.True(Until(() => Seq_Adventure.Instance.room_man.floor_man.DoTrace, 300));
		int swords = ItemManager.getItemCount(10002);
		DungeonTests.Walk(2, 3, 3, 2, 4, 2, 5, 2);	// around them, through the right door
		Assert.Equal(MapData.RoomFloorPanelKind.EVENT_ITEM, Seq_Adventure.GetPanel(2, 2).panel_state);	// the next room's item event: a closed box
		DungeonTests.Walk(0, 2, 1, 2, 2, 2, 3, 1, 3, 0);	// over the box to the goal
		Assert.True(Until(() => Seq == "MemoryQuestResult", 600), "no result: " + Seq);
		Assert.True(Until(() => Seq == "MyRoom", 600));
		Assert.Equal(swords + 1, ItemManager.getItemCount(10002));	// the box's item
		Assert.True(FlagManager.Quest.IsClear(memory));
		Assert.Equal("", QuestData.GetStartMemoryQuest());

		// seen again from the KoA room's memories: the result goes back there
		TalkThrough("MyRoom");
		Tap("BottomMenu/koaButton", 600);
		Assert.True(Until(() => Seq == "KoARoom", 300));
		TalkThrough("KoARoom");
		Tap("思い出/button", 1200);
		TapLabel("最初の記憶");
		Tap("RememberMemory/window/detail/GotoButton", 600);
		Assert.True(Until(() => Seq == "Adventure" && 1 == Seq_Adventure.DungeonState, 3000), "no memory dungeon: " + Seq);
		Assert.True(FlagManager.GetOtherFlag(OtherFlagList.RememberMemoryNow));
		DungeonTalkThrough();
		Assert.True(Until(() => Seq_Adventure.Instance.room_man.floor_man.DoTrace, 300));
		DungeonTests.Walk(2, 3, 3, 2, 4, 2, 5, 2);
		DungeonTests.Walk(0, 2, 1, 2, 2, 2, 3, 1, 3, 0);
		Assert.True(Until(() => Seq == "KoARoom", 1200), "not back in the KoA room: " + Seq);
		TalkThrough("KoARoom");
		Assert.True(Until(() => GameHost.Find("RememberMemory") != null, 600), "the memories did not reopen");	// the list reopens, the replay's mark is off
		Assert.False(FlagManager.GetOtherFlag(OtherFlagList.RememberMemoryNow));
		Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
	}
}
