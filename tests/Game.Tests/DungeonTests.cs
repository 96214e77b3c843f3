using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// A run of quest A0001 on its fixed map (src/Data/master_data/map_A0001.csv). Floor 1: room 1 (0,0)
/// has START at (2,5), a key at (2,3) and an open door on the right wall (in front of cell (5,2)); room 2 (1,0)
/// has the door back at (0,2), stairs up at (3,4) and a locked door on the right wall (at (5,3));
/// room 3 (2,0) a hammer. Floor 2: room 2 with stairs down at (3,4) and the goal door.
/// </summary>
public class DungeonTests : IDisposable
{
	public void Dispose() => GameHost.Stop();

	static string Csv(string name)
	{
		return File.ReadAllText(Path.Combine(GameServer.Cdn.FindDataDir(), name + ".csv"));
	}

	static void StartQuest()
	{
		QuestData.loadCSV(Csv("quest"), Csv("quest_ex"));
		MapData.loadRandomMap(Csv("random_map"));
		MapData.resetMap();
		MapData.loadMap(QuestData.getRowData("A0001").id, Csv("map_A0001"));
		TeacherData.InitData();
		TowerData.InitData("A0001");
		Seq_Adventure.BuildDungeon("A0001");
	}

	[Fact]
	public void TheQuestsFixedMapIsBuiltAndALockedDoorWantsAKey()
	{
		StartQuest();
		Assert.False(Seq_Adventure.IsRandomDungeon);
		Assert.Equal(2, Seq_Adventure.dungeon.floorList.Count);
		Assert.Equal(3, Seq_Adventure.dungeon.floorList[0].mapData.Count);
		Assert.Equal(new[] { 0, 0, 0, 2, 5 }, new[] { TeacherData.TeachF, TeacherData.TeachRoomX, TeacherData.TeachRoomY, TeacherData.TeachPosX, TeacherData.TeachPosY });
		Assert.Equal(Seq_Adventure.RoomState.SEARCHED, Seq_Adventure.CurrentRoom.room_state);
		Assert.Equal(ItemData.ITEM_KIND.TBOX_CLOSE, Seq_Adventure.GetPanel(0, 0).item.kind);
		Assert.Equal(ItemData.ITEM_KIND.KEY, Seq_Adventure.GetPanel(2, 3).item.state);
		Assert.True(Seq_Adventure.PassDoor(Seq_Adventure.GetDoorAt(5, 2)));
		Assert.False(Seq_Adventure.PassDoor(Seq_Adventure.GetDoorAt(5, 3)));	// room 2's locked door, no key yet
	}

	[Fact]
	public void AQuestWithoutItsExtendedRowIsSkippedAndTheQuestsAfterItLoad()
	{
		List<string> ex = new List<string>(Csv("quest_ex").Split('\n'));
		ex.RemoveAt(1);	// A0001's row
		QuestData.loadCSV(Csv("quest"), string.Join("\n", ex));
		Assert.Null(QuestData.getRowData("A0001"));
		Assert.Equal("はじまりの森2", QuestData.getRowData("A0002").quest_name);
	}

	/// <summary>A finger draws a route over the current room's panels (x, y pairs): it touches the first, moves over each next a frame apiece, and lifts.</summary>
	internal static void Draw(params int[] _xy)
	{
		DungeonRoomFloorManager fm = Seq_Adventure.Instance.room_man.floor_man;
		for (int i = 0; i < _xy.Length; i += 2) {
			Transform panel = fm.go_panels_root.transform.Find(_xy[i + 1].ToString("d2") + "_" + _xy[i].ToString("d2"));
			Host.SetTouches(new Touch { position = Seq_Adventure.Instance.camera_dungeon.WorldToScreenPoint(panel.position), phase = 0 == i ? TouchPhase.Began : TouchPhase.Moved });
			Host.Frame();
		}
		Host.SetTouches();
		Host.Frame();
	}

	/// <summary>The guide walks the route drawn, to its end.</summary>
	internal static void Walk(params int[] _xy)
	{
		Draw(_xy);
		Assert.True(GameKit.Until(() => TowerData.getHeroState().canUserInput || 0 == Seq_Adventure.DungeonState, 600));
	}

	/// <summary>A popup wires its buttons when it starts: waits for that, then taps.</summary>
	internal static void TapButton(string _path)
	{
		Assert.True(GameKit.Until(() => null != GameHost.Find(_path)?.GetComponent<UIButton>(), 60), "no button at " + _path);
		GameKit.Tap(_path);
	}

	[Fact]
	public void Job07_DungeonRun()
	{
		GameKit.ToRoom();
		main.Instance.GotoTower("A0001", true, false);
		Assert.True(GameKit.Until(() => 1 == Seq_Adventure.DungeonState && FadeManager.Instance.IsFinish, 3000));
		Walk(2, 5, 2, 4, 2, 3, 3, 2, 4, 2, 5, 2);			// over the key, through the door
		Assert.Equal(1, TeacherData.adventureTeacherData.keyCount);
		Assert.Equal(new[] { 1, 0, 2 }, new[] { TeacherData.TeachRoomX, TeacherData.TeachPosX, TeacherData.TeachPosY });

		GameHost.Boot(Application.persistentDataPath);		// the app is closed mid-run and started again
		TeacherData.InitData();
		GameKit.Tap("SystemMessageL_Help/buttons1");
		GameKit.Tap("Title/go_root/TapArea");
		Assert.True(GameKit.Until(() => 1 == Seq_Adventure.DungeonState && null != Seq_Adventure.Instance, 3000));
		Assert.Equal(new[] { 1, 0, 2, 1 }, new[] { TeacherData.TeachRoomX, TeacherData.TeachPosX, TeacherData.TeachPosY, TeacherData.adventureTeacherData.keyCount });

		GameKit.Tap("UnderHUDs/ButtonMenu");				// the menu and its item window open and close
		TapButton("WindowDungeonMenu/Contents/01_item");
		TapButton("WindowDungeonItem/ButtonClose/Button");
		TapButton("WindowDungeonMenu/ButtonClose/Button");
		GameKit.Tap("UnderHUDs/ButtonMiniMap");				// the mini map opens; a tap on it closes it
		Assert.True(GameKit.Until(() => Seq_Adventure.Instance.mini_map_man.IsOpen, 60));
		GameKit.Tap("mini_map_man");
		Assert.True(GameKit.Until(() => Seq_Adventure.Instance.room_man.floor_man.DoTrace, 60));
		Walk(0, 2, 1, 3, 2, 3, 3, 3, 4, 3, 5, 3);			// the locked door takes the key
		Assert.Equal(new[] { 2, 0 }, new[] { TeacherData.TeachRoomX, TeacherData.adventureTeacherData.keyCount });
		Walk(0, 3, 1, 3);
		Walk(1, 3, 0, 3);									// back through the door it came in by
		Walk(5, 3, 4, 4, 3, 4);								// stairs up
		Assert.Equal(1, TeacherData.TeachF);
		Assert.Empty(Host.Errors);
		Walk(3, 4, 3, 3, 3, 2, 3, 1, 2, 0);					// the goal door
		Assert.True(GameKit.Until(() => "QuestMap" == GameKit.Seq, 600));
	}
}
