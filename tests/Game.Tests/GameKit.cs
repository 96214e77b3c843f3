using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The steps a person takes on the touch screen, shared by the job tests; the game runs on the player's host set-up (GameHost).
public static class GameKit
{
	public static bool Until(Func<bool> condition, int frames = 3000) => Host.RunUntil(condition, frames);

	public static string Seq => SequenceManager.Instance.CurPrefabName;

	/// <summary>Waits until the object (name or path end) can be tapped, then taps it.</summary>
	public static void Tap(string path, int frames = 600)
	{
		GameObject go = null;
		Assert.True(Until(() => (go = GameHost.Find(path)) != null && NGUIHost.CanTap(go), frames), "nothing to tap at " + path);
		Assert.True(NGUIHost.Click(go), "the tap on " + path + " did nothing");
	}

	public static void Type(string path, string text)
	{
		Assert.True(Until(() => GameHost.Find(path) != null, 600), "no input at " + path);
		Host.Frame();	// its screen's Start (which sets the validator) runs before a person can type
		GameObject go = null;
		Assert.True(Until(() => (go = GameHost.Find(path)) != null, 600), "no input at " + path);	// a window closing in that frame is gone
		NGUIHost.Type(go.GetComponent<UIInput>(), text);
	}

	/// <summary>Boots as a new player: notice, title, name entry and the opening, through to the room.</summary>
	public static void ToRoom(string name = "ユウシャ")
	{
		GameHost.Boot();
		Tap("SystemMessageL_Help/buttons1");
		Assert.True(Until(() => Seq == "Title" && FadeManager.Instance.IsFinish, 300));
		Tap("Title/go_root/TapArea");
		Type("NameEntry/input", name);
		Tap("NameEntry/okButton", 3000);
		Assert.True(Until(() => Seq == "MyRoom" && FadeManager.Instance.IsFinish, 6000), "the room was not reached: " + Seq);
	}

	/// <summary>A new player through the tutorial's end: FinishTutorial registers (Entry, Login, MakeUserData) and returns to the room.</summary>
	public static GameServer.User ToRegisteredRoom(string name = "ユウシャ")
	{
		ToRoom(name);
		TalkThrough("MyRoom");	// the first room talk
		FlagManager.SetOtherFlag(OtherFlagList.TutorialFinished, true);	// what clearing the tutorial quest does (Pop_QuestResult)
		TutorialManager.Instance.AllFinishTutorial();
		TutorialManager.Instance.AllFinishTutorialDebug();	// and the guided steps after it skipped, as the debug menu does (Pop_OptionDebug)
		Assert.True(Until(() => Seq == "FinishTutorial", 300));
		Assert.True(Until(() => Seq == "MyRoom" && FadeManager.Instance.IsFinish, 3000), "no room after FinishTutorial: " + Seq);
		lock (GameHost.Server.State) return GameHost.Server.State.Users[SystemSaveDataManager.SystemData.user_id];
	}

	/// <summary>Taps the screen until the talk of the screen (MyRoom, KoARoom) has ended (its blocker is off); returns what was said.</summary>
	public static List<string> TalkThrough(string screen)
	{
		var said = new List<string>();
		Assert.True(Until(() => {
			string text = GameHost.Find(screen + "/talk/talkWindow/label")?.GetComponent<UILabel>().text;
			if (!string.IsNullOrEmpty(text) && !said.Contains(text)) said.Add(text);
			if (GameHost.Find(screen + "/talk/blocker") == null) return true;
			Host.Click(Vector2.zero);
			return false;
		}, 3000), "the talk did not end in " + screen);
		return said;
	}

	/// <summary>The room after entering: its talk, the server's news page and the day's login bonus, each closed.</summary>
	public static List<string> SettleRoom()
	{
		var said = TalkThrough("MyRoom");
		TapLabel("閉じる");	// the news page the server names (CheckNews), shown before the bonus
		Tap("WindowLoginBonus/closeButton", 1200);
		return said;
	}

	/// <summary>Taps the button whose label reads text (a list item made at run time).</summary>
	public static void TapLabel(string text)
	{
		UILabel label = null;
		Assert.True(Until(() => (label = Host.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<UILabel>())
			.LastOrDefault(l => l != null && l.text == text)) != null, 600), "no button " + text);
		for (Transform t = label.transform; t != null; t = t.parent)
			if (NGUIHost.Click(t.GetComponent<ButtonItem>()?.button.gameObject ?? t.gameObject)) return;
		Assert.Fail("the tap on " + text + " did nothing");
	}
}
