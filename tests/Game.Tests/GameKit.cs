using System;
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
}
