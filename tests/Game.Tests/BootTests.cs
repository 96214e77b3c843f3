using System;
using UnityEngine;
using Xunit;
using static GameKit;

// Job 1: main.Start -> notice -> title -> boot against the game-server stand-in, as the player does it (GameHost).
// A new player's boot does no Entry/Login (Seq_FinishTutorial registers at the tutorial's end); a returning player's does Login.
public class BootTests : IDisposable
{
	public void Dispose() => GameHost.Stop();

	[Fact]
	public void Job01_BootAndTitle()
	{
		GameHost.Boot();
		Assert.True(Until(() => GameHost.Find("SystemMessageL_Help/buttons1") != null, 300));
		Assert.Equal("FeeContentsDescription", SequenceManager.Instance.CurPrefabName);
		Assert.True(NGUIHost.Click(GameHost.Find("SystemMessageL_Help/buttons1")));
		Assert.True(Until(() => SequenceManager.Instance.CurPrefabName == "Title" && FadeManager.Instance.IsFinish, 300));

		Assert.True(NGUIHost.Click(GameHost.Find("Title/go_root/TapArea")));
		Assert.True(Until(() => GameHost.Find("NameEntry/okButton") != null));
		Assert.Equal("BootSequence", SequenceManager.Instance.CurPrefabName);
		Assert.Equal(GameHost.Server.ClientVersion, NwConfig.releaced_client_ver);
		Assert.False(main.dataManager.is_load_error);
		Assert.Equal("木の剣", ItemData.getRowData(10001).item_name);
		Assert.Equal(1, QuestData.getRowData("A0001").area_id);
		Assert.NotNull(MapData.getRandomMap("A0002"));
		Assert.True(Seq_Opening.is_first);

		NGUIHost.Type(GameHost.Find("NameEntry/input").GetComponent<UIInput>(), "ユウシャ");
		Assert.True(NGUIHost.Click(GameHost.Find("NameEntry/okButton")));
		Assert.True(Until(() => SequenceManager.Instance.CurPrefabName == "Opening", 600));
		Assert.True(Until(() => SequenceManager.Instance.CurPrefabName == "MyRoom", 6000));
		lock (GameHost.Server.State) Assert.Empty(GameHost.Server.State.Users);
		Assert.Empty(Host.Errors);

		// returning (registered) player: boot again on the same save folder -> Login -> Opening -> MyRoom
		GameServer.User user = ToRegisteredRoom();
		lock (GameHost.Server.State) user.InviteCount = 2;
		GameHost.Reboot();
		Tap("SystemMessageL_Help/buttons1");
		Tap("Title/go_root/TapArea");
		Assert.True(Until(() => SequenceManager.Instance.CurPrefabName == "Opening", 3000));
		Assert.False(Seq_Opening.is_first);
		Assert.Equal(2, NwManager.Instance.GetCmd<NwCmdLogin>().invite_count);	// the server's Login answer for this user
		Assert.Equal(user.Id, NwManager.Instance.user_id);
		Assert.True(Until(() => SequenceManager.Instance.CurPrefabName == "MyRoom", 6000));
		Assert.Equal("ユウシャ", HeroData.userData.name);
		Assert.Empty(Host.Errors);
	}
}
