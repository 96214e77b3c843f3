using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameKit;

// Jobs 2, 3, 4, 5, 22 and 29 of JOBS.md (job 1 is BootTests.Job01_BootAndTitle), as the player does them (GameHost).
public class RoomJobTests : IDisposable
{
	public void Dispose() => GameHost.Stop();

	[Fact]
	public void Job02_NewGameAndNameEntry()
	{
		GameHost.Boot();
		Tap("SystemMessageL_Help/buttons1");
		Tap("Title/go_root/TapArea");
		Type("NameEntry/input", "[ユウ]シャノナマエデス");	// the brackets are refused by the validator, and the name stops at 8 characters
		Tap("NameEntry/okButton", 3000);
		Assert.Equal("ユウシャノナマエ", HeroData.userData.name);
		Assert.True(Until(() => Seq == "MyRoom" && FadeManager.Instance.IsFinish, 6000));
		TalkThrough("MyRoom");	// the new player's first room: the present and other buttons stay off in the tutorial
		Assert.True(Until(() => GameHost.Find("BottomMenu/questButton") != null && NGUIHost.CanTap(GameHost.Find("BottomMenu/questButton")), 300));
		Assert.False(NGUIHost.CanTap(GameHost.Find("MyRoom/presentButton")));

		TutorialManager.Instance.AllFinishTutorial();
		Assert.True(Until(() => Seq == "MyRoom" && TutorialManager.GetProgress == TutorialManager.PROGRESS.COMPLETE, 3000));
		Assert.Equal("ユウシャノナマエ", JsonUtil.ToObject<HeroData.Data>(PlayerPrefs.GetString("hero_json")).name);	// saved
		lock (GameHost.Server.State)
			Assert.Equal("ユウシャノナマエ", GameHost.Server.State.Users[SystemSaveDataManager.SystemData.user_id].Fields["chara_name"]);
		Assert.Empty(Host.Errors);
	}

	static readonly string[] SaveKeys = { "hero_json", "tutorial", "flags_other", "cleared_event", "item_json", "known_item_list", "medal_total_bonus_receipted", "log_data" };

	[Fact]
	public void Job03_SaveLoadAndResume()
	{
		ToRoom();
		ItemManager.addItem(10001);
		FlagManager.SetOtherFlag(OtherFlagList.NewAlert_Phone, true);
		FlagManager.SetEventCleared("A00002");
		MedalData.receiveTotalItem(MedalData.getTotalBonus(1));
		GameLog.AddLog(GameLogType.AddEquipItem, 10001, -1, false);
		HeroData.userData.exp += 7;
		SaveDataManager.saveStatus();
		string[] saved = SaveKeys.Select(k => PlayerPrefs.GetString(k)).ToArray();
		int swords = ItemManager.getItemCount(10001);
		ItemManager.addItem(10001);	// not saved: gone after the restart
		FlagManager.SetOtherFlag(OtherFlagList.NewAlert_Phone, false);

		GameHost.Reboot();
		Tap("SystemMessageL_Help/buttons1");
		Tap("Title/go_root/TapArea");
		Assert.True(Until(() => Seq == "Opening", 3000));
		Assert.Equal(swords, ItemManager.getItemCount(10001));
		Assert.True(FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Phone));
		SaveDataManager.saveStatus();
		Assert.Equal(saved, SaveKeys.Select(k => PlayerPrefs.GetString(k)).ToArray());

		// an unfinished run: the next start goes back into it (GotoTower is_resume, no meat paid)
		Assert.True(Until(() => Seq == "MyRoom" && FadeManager.Instance.IsFinish, 6000));
		main.Instance.GotoTower("A0001");
		Assert.Empty(Host.Errors);
		Assert.True(Until(() => SaveDataManager.checkUnderAdventure() == "A0001", 3000), "the run was not saved: " + Seq);
		int meat = HeroData.userData.meat_stamina;
		GameHost.Reboot();
		Tap("SystemMessageL_Help/buttons1");
		Tap("Title/go_root/TapArea");
		Assert.True(Until(() => Seq == "Adventure", 6000), "no resume: " + Seq);
		Assert.Equal(meat, HeroData.userData.meat_stamina);
	}

	[Fact]
	public void Job04_MyRoom()
	{
		GameServer.User user = ToRegisteredRoom();
		Assert.NotEmpty(SettleRoom());	// R00000 of talk_room.txt is said, then the bonus is fetched
		Assert.NotNull(GameHost.Find("MyRoom/talk/師匠"));
		lock (GameHost.Server.State)
		{
			Assert.Equal(1, user.BonusDay);
			Assert.Single(user.Presents);
		}
		Assert.True(FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Present));
		Assert.Equal(1, NwManager.Instance.GetCmd<NwCmdLoginBonus>().status);
		Assert.Equal(new[] { 1, 2, 2, 2, 2, 2, 2 }, NwManager.Instance.GetCmd<NwCmdLoginBonus>().bonusList.Select(b => b.status));	// today's, then those to come (EquipIcon.ShowItem)

		Tap("BottomMenu/settingButton");
		Assert.True(Until(() => Seq == "Setting", 300));
		Tap("BottomMenu/roomButton");
		Assert.True(Until(() => Seq == "MyRoom", 300));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job05_KoARoom()
	{
		ToRegisteredRoom();
		FlagManager.SetOtherFlag(OtherFlagList.NewAlert_EquipBox, false);
		FlagManager.SetOtherFlag(OtherFlagList.NewAlert_ItemBox, false);
		ItemManager.addItem(8001);	// a new item (the smith's hammer): the item box gets its alert
		SettleRoom();
		Tap("BottomMenu/koaButton");
		Assert.True(Until(() => Seq == "KoARoom", 300));
		Assert.NotEmpty(TalkThrough("KoARoom"));	// its talk (K00000) runs, then the list is built
		Assert.True(Until(() => GameHost.Find("アイテムBOX/alert") != null, 300), "no alert on the item box row");
		Assert.Null(GameHost.Find("装備BOX/alert"));
		Assert.Equal(7, Host.SceneObjects().Count(g => g.activeInHierarchy && g.GetComponent<ButtonItem>() != null));

		Tap("アイテムBOX/button");
		Assert.True(Until(() => Seq == "ItemBox", 300));
		Assert.False(FlagManager.GetOtherFlag(OtherFlagList.NewAlert_ItemBox));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job22_OptionsSettingsHelpWebPages()
	{
		GameServer.User user = ToRegisteredRoom();
		SettleRoom();
		Assert.True(Until(() => { lock (GameHost.Server.State) return user.PushEnabled == 1 && user.RegistrationId == GcmEvents.m_regid; }, 300));	// the plug-in's id, sent after the login bonus
		Tap("BottomMenu/settingButton");
		Tap("オプション/button");
		Assert.True(Until(() => Seq == "Option", 300));
		Host.Frame();	// its Start wires the switches
		Tap("Option/bgmFlg/button");
		Tap("Option/seFlg/button");
		Tap("Option/pushFlg/button");
		Assert.True(Until(() => { lock (GameHost.Server.State) return user.PushEnabled == 0; }, 300), "push setting not sent");
		var saved = JsonUtil.ToObject<SystemSaveDataManager.Data>(PlayerPrefs.GetString("system_json"));
		Assert.Equal((0, 0, 0), (saved.bgm, saved.se, saved.push_notifi));
		Assert.Equal(0f, SoundUtil.bgm_volume);
		Assert.Equal(0f, SoundUtil.se_volume);

		Tap("BottomMenu/settingButton");
		Tap("ヘルプ/button");
		Assert.True(Until(() => Seq == "Help", 300));
		Host.Frames(60);	// the topic list slides in
		TapLabel("装備");	// a topic of help.csv, then its page
		Host.Frames(60);
		TapLabel("装備の強化");
		Assert.True(Until(() => Host.SceneObjects().Any(g => g.activeInHierarchy && g.GetComponent<UILabel>()?.text == "素材を合成して装備を強くしよう"), 300));

		Tap("BottomMenu/settingButton");
		Tap("利用規約/button");
		Assert.True(Until(() => Seq == "WebView", 300));
		Assert.Equal(WebViewManager.GetUrl(WebViewManager.KIND.TERMS_OF_USE), (SequenceManager.Instance.CurSeq as Seq_WebView).webview.url);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job29_Sound()
	{
		ToRegisteredRoom();
		SettleRoom();
		AudioSource bgm = SoundUtil.soundUtil.bgm_audio;
		Assert.True(Until(() => SoundUtil.PlayingBGM == (int)SoundUtil.BGM.ROOM && bgm.isPlaying, 300), "no room BGM");
		Assert.Equal("bgm001", BgmDataLoaderManager.bgm_name[(int)SoundUtil.BGM.ROOM - 1]);
		Assert.Same(BgmDataLoaderManager.Instance.GetObject((int)SoundUtil.BGM.ROOM), bgm.clip);	// from the CDN's bgm bundle
		Assert.True(bgm.volume > 0f);
		AudioSource se = SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se021);
		Assert.True(se.isPlaying && se.volume > 0f);
		float heard = bgm.volume;
		SoundUtil.soundUtil.PlayJingle(SoundUtil.JINGLE.jingle002);	// the BGM pauses under a jingle and comes back once it has ended
		Assert.True(Until(() => !bgm.isPlaying, 5), "the jingle did not pause the BGM");
		Assert.True(Until(() => bgm.isPlaying && bgm.volume == heard, 60), "the BGM did not come back after the jingle");
		SoundUtil.soundUtil.PlayJingle(SoundUtil.JINGLE.jingle002);
		Assert.True(Until(() => !bgm.isPlaying, 5) && Until(() => bgm.isPlaying, 60), "the BGM did not come back after a second jingle");
		SoundUtil.PlayBGM(SoundUtil.BGM.DUNGEON_A);	// the next screen's BGM while the room's still fades in
		Assert.True(Until(() => SoundUtil.PlayingBGM == (int)SoundUtil.BGM.DUNGEON_A && bgm.isPlaying, 60), "a BGM asked for during a fade-in never started");

		SystemSaveDataManager.SaveBgm(0);	// BGM and SE off, as the option switches do (job 22)
		SystemSaveDataManager.SaveSe(0);
		Assert.Equal(0f, bgm.volume);
		Assert.Equal(0f, SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se021).volume);

		SoundUtil.FadeoutBGM(0.5f);
		Assert.True(Until(() => !bgm.isPlaying && SoundUtil.PlayingBGM == -1, 60), "the fade-out did not stop the BGM");
		Assert.Empty(Host.Errors);
	}
}
