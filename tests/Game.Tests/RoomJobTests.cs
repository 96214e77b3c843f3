using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameKit;

// Jobs 2, 3, 4, 5, 22 and 29 of JOBS.md (job 1 is BootTests.Job01_BootAndTitle), as the player does them (GameHost).
public class RoomJobTests : IDisposable
{
	public void Dispose() => GameHost.Stop();

	/// <summary>A new player through the tutorial's end: FinishTutorial registers (Entry, Login, MakeUserData) and returns to the room.</summary>
	internal static GameServer.User ToRegisteredRoom(string name = "ユウシャ")
	{
		ToRoom(name);
		TutorialManager.Instance.AllFinishTutorial();	// what clearing the tutorial quest calls
		Assert.True(Until(() => Seq == "FinishTutorial", 300));
		Assert.True(Until(() => Seq == "MyRoom" && FadeManager.Instance.IsFinish, 3000), "no room after FinishTutorial: " + Seq);
		lock (GameHost.Server.State) return GameHost.Server.State.Users[SystemSaveDataManager.SystemData.user_id];
	}

	/// <summary>Taps the screen until the room talk has ended (its blocker is off).</summary>
	static void TalkThrough(string blocker)
	{
		Assert.True(Until(() => { if (GameHost.Find(blocker) == null) return true; Host.Click(Vector2.zero); return false; }, 3000), "the talk did not end");
	}

	/// <summary>Taps the button whose label reads text (a list item made at run time).</summary>
	static void TapLabel(string text)
	{
		UILabel label = null;
		Assert.True(Until(() => (label = Host.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<UILabel>())
			.LastOrDefault(l => l != null && l.text == text)) != null, 600), "no button " + text);
		for (Transform t = label.transform; t != null; t = t.parent)
			if (NGUIHost.Click(t.gameObject)) return;
		Assert.Fail("the tap on " + text + " did nothing");
	}

	[Fact]
	public void Job02_NewGameAndNameEntry()
	{
		GameHost.Boot();
		Tap("SystemMessageL_Help/buttons1");
		Tap("Title/go_root/TapArea");
		Type("NameEntry/input", "[ユウ]シャ");	// the brackets are refused by the validator
		Tap("NameEntry/okButton", 3000);
		Assert.Equal("ユウシャ", HeroData.userData.name);
		Assert.True(Until(() => Seq == "MyRoom" && FadeManager.Instance.IsFinish, 6000));

		TutorialManager.Instance.AllFinishTutorial();
		Assert.True(Until(() => Seq == "MyRoom" && TutorialManager.GetProgress == TutorialManager.PROGRESS.COMPLETE, 3000));
		Assert.Equal("ユウシャ", JsonUtil.ToObject<HeroData.Data>(PlayerPrefs.GetString("hero_json")).name);	// saved
		lock (GameHost.Server.State)
			Assert.Equal("ユウシャ", GameHost.Server.State.Users[SystemSaveDataManager.SystemData.user_id].Fields["chara_name"]);
		Assert.Empty(Host.Errors);
	}
}
