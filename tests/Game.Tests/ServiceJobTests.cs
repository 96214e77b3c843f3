using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static GameKit;

// Jobs 20-28: news, phone, data transfer, invite and serial code, support form, opening/tutorial end/ending, debug menus, review and store.
public class ServiceJobTests : IDisposable
{
	public void Dispose() => GameHost.Stop();

	/// <summary>A run of the quest as the quest map starts it: up from the start to the goal door of its one-room map, then its result pages until done.</summary>
	static void ClearAtGoal(string quest_id, Func<bool> done)
	{
		main.Instance.GotoTower(quest_id, true, false);
		Assert.True(Until(() => 1 == Seq_Adventure.DungeonState && Seq_Adventure.Instance.room_man.floor_man.DoTrace, 3000), "the dungeon did not start");
		DungeonTests.Walk(2, 5, 2, 4, 2, 3, 2, 2, 2, 1, 2, 0);
		for (int i = 0; i < 20 && !done(); i++)
			if (Until(() => done() || GameHost.Find("window/next") != null, 600) && !done())
			{
				Host.Frame();	// the page's Start runs before a person can tap
				NGUIHost.Click(GameHost.Find("window/next"));
				Until(done, 30);
			}
		Assert.True(done(), "the result of " + quest_id + " did not end: " + Seq);
	}

	static T[] All<T>() where T : Component => Host.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();

	[Fact]
	public void Job26_OpeningTutorialEnding()
	{
		ToRoom();
		Assert.True(TutorialManager.IsTutorial);	// no account yet: the tutorial's quests come first, without the server
		Assert.Equal(TutorialManager.SEQUENCE.DO_QUEST, TutorialManager.GetSequence);
		TalkThrough("MyRoom");	// the room enables the quest button alone
		Assert.True(Until(() => NGUIHost.CanTap(GameHost.Find("BottomMenu/questButton")), 300));
		Assert.False(NGUIHost.CanTap(GameHost.Find("BottomMenu/gachaButton")));
		Tap("BottomMenu/questButton");	// the server check refuses in the tutorial; the quest map opens all the same
		Assert.True(Until(() => Seq == "QuestMap" && FadeManager.Instance.IsFinish, 600), "no quest map: " + Seq);
		FlagManager.SetOtherFlag(OtherFlagList.TutorialFinished, true);	// what clearing quest A0003 does (Pop_QuestResult)
		TutorialManager.Instance.AllFinishTutorial();
		Assert.Equal(TutorialManager.PROGRESS.FINISH, TutorialManager.GetProgress);
		Assert.True(Until(() => Seq == "FinishTutorial", 300));
		Assert.True(Until(() => Seq == "MyRoom" && FadeManager.Instance.IsFinish, 6000), "no room after the tutorial: " + Seq);
		Assert.False(TutorialManager.IsTutorial);
		Assert.Equal(TutorialManager.PROGRESS.COMPLETE, TutorialManager.GetProgress);
		lock (GameHost.Server.State)	// FinishTutorial registered the finished tutorial (MakeUserData)
			Assert.Equal(((int)TutorialManager.PROGRESS.FINISH).ToString(), GameHost.Server.State.Users[SystemSaveDataManager.SystemData.user_id].Fields["t_prgrs"].ToString());

		// the guided steps follow with the account: first the gacha, its button alone enabled, now answered by the server
		Assert.Equal(TutorialManager.SEQUENCE.DO_GACHA, TutorialManager.GetSequence);
		SettleRoom();
		Assert.True(Until(() => NGUIHost.CanTap(GameHost.Find("BottomMenu/gachaButton")), 300));
		Assert.False(NGUIHost.CanTap(GameHost.Find("BottomMenu/settingButton")));
		Tap("BottomMenu/gachaButton");
		WebViewObject web = null;
		Assert.True(Until(() => (web = UnityEngine.Object.FindObjectOfType<WebViewObject>())?.url != null, 600), "no gacha: " + Seq);
		// a new player holds a gacha ticket (its first items): the ticket gacha's link, its ticket button, the draw ends the step
		web.Follow(web.links[1].target);
		Tap("buttons2/longButton");
		Assert.True(Until(() => Seq == "GachaResult", 3000), "no draw: " + Seq);
		Assert.Equal(TutorialManager.SEQUENCE.DO_EQUIP, TutorialManager.GetSequence);
		Assert.Equal(0, ItemManager.getItemCount(7000));
		Assert.Empty(Host.Errors);

		// then the equip step (the drawn ☆4 sword worn) and the enhance step (the new player's 銅の剣 fed to it): all buttons on
		ItemManager.ItemRow sword = ItemManager.getItemList().First(r => r.item_id == NwManager.Instance.GetCmd<NwCmdGachaDo>().result_get_item_id[0]);
		Host.Frames(60);	// the card turns to its picture; a tap turns it back to its 納得
		Tap("ItemDetail/backGround");
		Tap("EquipDetail(Clone)/buttons0");
		Tap("BottomMenu/koaButton");
		Assert.True(Until(() => Seq == "KoARoom", 300));
		TalkThrough("KoARoom");
		Tap("装備変更/button");
		ShopJobTests.TapIcon(ItemManager.getEquippingItem(ItemData.ITEM_KIND.EQ_WEAPON));
		Tap("EquipDetail(Clone)/buttons7");	// 装備変更する: the box greys all but ☆4
		ShopJobTests.TapIcon(sword);
		Tap("EquipDetail(Clone)/buttons1");	// このアイテムを装備する
		Host.Frames(30);	// a person taps once the screen has run a while
		ShopJobTests.TapIcon(sword);
		Tap("EquipDetail(Clone)/buttons8");	// 強化する
		Host.Frames(30);
		Assert.True(NGUIHost.Click(((Seq_EquipEnhance)SequenceManager.Instance.CurSeq).itemGrid.GetComponentInChildren<EquipIcon>().button.gameObject));
		ShopJobTests.TapIcon(ItemManager.getItemList().First(r => r.item_id == 10057));	// the one material the step allows
		Tap("EquipBox/okButton");
		Host.Frames(30);
		Tap("EquipEnhance/okButton");
		Tap("EquipEnhanceResult/okButton");
		Assert.True(Until(() => Seq == "EquipEnhance", 300), Seq);
		Host.Frames(30);
		Tap("MenuBackGround/removeButton");	// back, as the emptied enhance screen asks
		Assert.True(Until(() => TutorialManager.GetSequence == TutorialManager.SEQUENCE.NONE
			&& new[] { "koa", "room", "quest", "gacha", "setting" }.All(b => NGUIHost.CanTap(GameHost.Find("BottomMenu/" + b + "Button"))), 600), Seq);
		Assert.Empty(Host.Errors);

		int round = SystemSaveDataManager.SystemData.game_round;
		ClearAtGoal("A2208", () => Seq == "Ending");	// the last quest's clear plays the ending
		var shown = new System.Collections.Generic.List<string>();	// the ending's captions and lines as they change
		Assert.True(Until(() => { string t = GameHost.Find("under_panel/label")?.GetComponent<UILabel>().text; if (t != null && t != shown.LastOrDefault()) shown.Add(t); return Seq == "Title"; }, 30000), "the ending did not end: " + Seq);
		Assert.Equal("", shown[shown.IndexOf("勇者誕生") + 1]);	// the first part's last caption is gone before its lines begin
		lock (GameHost.Server.State)
			Assert.Equal(round, GameHost.Server.State.LastEnding?.Round);
		Assert.Equal(1, SystemSaveDataManager.SystemData.select_new_game);
		Assert.Equal(0, SystemSaveDataManager.SystemData.ending_comm_pending);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job20_News()
	{
		ToRegisteredRoom();
		SettleRoom();
		Tap("MyRoom/noticeButton");
		NewsListItem[] items = null;
		Assert.True(Until(() => Seq == "NewsList" && (items = All<NewsListItem>()).Length > 0, 600), "no news list: " + Seq);
		Assert.Equal(new[] { "ガチャ追加のお知らせ", "メンテナンスのお知らせ", "サービス開始のお知らせ" }, items.Select(i => i.textLabel.text));
		Assert.Equal(new[] { false, true, true }, items.Select(i => i.newSprite.gameObject.activeSelf));	// the newest was shown on entering the room
		Assert.True(NGUIHost.Click(items[1].button.gameObject));
		Assert.False(items[1].newSprite.gameObject.activeSelf);
		Assert.Equal(new[] { 2, 3 }, Seq_NewsList.viewedNewsIds().OrderBy(i => i));
		Assert.Contains(All<WebViewObject>().SelectMany(w => w.loadedUrls), u => u.Contains("/web/information/2?uid="));
		Assert.Empty(Host.Errors);
	}

	/// <summary>Waits for a system message starting with text, then taps its first button (OK).</summary>
	static void Ok(string text)
	{
		Pop_SystemMessage m = null;
		Assert.True(Until(() => (m = All<Pop_SystemMessage>().LastOrDefault(p => p.messageLabel != null && p.messageLabel.text.StartsWith(text))) != null, 300),
			"no message " + text + "; shown: " + string.Join(" | ", All<Pop_SystemMessage>().Select(p => p.messageLabel?.text)));
		Assert.True(NGUIHost.Click(m.buttons[0].gameObject));
		Host.Frames(2);
	}

	/// <summary>Types a code once the code input window has started.</summary>
	static void Code(string text)
	{
		Assert.True(Until(() => GameHost.Find("CodeInput/input") != null, 600));
		Host.Frames(2);
		Type("CodeInput/input", text);
	}

	static void ToSetting(string row)
	{
		Tap("BottomMenu/settingButton");
		Tap(row + "/button");
	}

	[Fact]
	public void Job24_InviteAndSerialCode()
	{
		ToRegisteredRoom();
		SettleRoom();
		var inviter = new GameServer.User { Id = 99999, Id3 = "INVITER00001", Password = "x" };
		lock (GameHost.Server.State) GameHost.Server.State.Users[inviter.Id] = inviter;
		ToSetting("ゲーム招待");
		Assert.True(Until(() => Seq == "Invite" && All<InviteItem>().Length > 0, 600), "no invite screen: " + Seq);
		Host.Frames(2);
		string code = SystemSaveDataManager.SystemData.user_id3;
		Assert.Equal(code, All<InviteItem>()[0].label_code.text);
		Tap("copyBtn");
		Assert.Equal(code, SocialWrapper.ClipBoard.Text);
		Ok("招待コードをコピーしました");
		Tap("sendBtn");
		Assert.Contains("招待コード【" + code + "】", SocialWrapper.SocialConnector.LastSharedText);

		Tap("codeInputBtn");
		Code("SHORT");
		Tap("CodeInput/okButton");
		Ok("正しいコードを入力してください");
		Code("INVITER00001");
		Tap("CodeInput/okButton");
		Ok("招待コードを受け付けました");
		Assert.Equal(1, SystemSaveDataManager.SystemData.invited);
		lock (GameHost.Server.State) Assert.Equal(1, inviter.InviteCount);

		Tap("BottomMenu/settingButton");
		Tap("シリアルコード/button");
		Code("SERIAL0000000009");
		Tap("CodeInput/okButton");
		Ok("正しいコードを入力してください");
		Code("SERIAL0000000001");
		Tap("CodeInput/okButton");
		Ok("招待コードを受け付けました");
		lock (GameHost.Server.State)
		{
			var u = GameHost.Server.State.Users[NwManager.Instance.user_id];
			Assert.Equal("SERIAL0000000001", u.SerialCode);
			Assert.Contains(u.Presents, p => p.ItemId == 1401 && p.Count == 100);
		}
		Assert.True(FlagManager.GetOtherFlag(OtherFlagList.NewAlert_Present));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job25_SupportForm()
	{
		ToRegisteredRoom();
		SettleRoom();
		ToSetting("サポート");
		Tap("Support/supportButton");
		Assert.True(Until(() => Seq == "SupportForm" && All<SupportFormItem>().Length > 0, 600), "no form: " + Seq);
		Type("mailAddr", "yuusha@example.com");
		Type("userForm", "ログインできません\n助けて");
		Tap("confirmButton");
		SupportFormItemConfirm shown = null;
		Assert.True(Until(() => (shown = All<SupportFormItemConfirm>().FirstOrDefault()) != null, 300));
		Assert.Equal("yuusha@example.com", shown.mailAddr.text);
		Assert.Equal("ログインできません\r\n助けて", shown.userForm.text);
		Assert.Equal(SystemSaveDataManager.SystemData.user_id3, shown.userId.text);
		Tap("WindowSupportFormConfirm/confirmBtn");
		Assert.True(Until(() => GameHost.Find("WindowConfirm") != null, 600), "no sent message");
		lock (GameHost.Server.State)
		{
			var q = GameHost.Server.State.LastInquiry;
			Assert.Equal("yuusha@example.com", q.MailAddress);
			Assert.Equal("ログインできません\r\n助けて", q.Text);
			Assert.Equal(SystemInfo.deviceModel, q.Phone);
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job28_ReviewAndStore()
	{
		const string store = "https://play.google.com/store/apps/details?id=";
		ToRegisteredRoom();
		SettleRoom();
		FlagManager.Quest.QuestClear(QuestData.getRowData("A0003"));	// the tutorial's last quest opens A0304
		ClearAtGoal("A0304", () => Seq == "MyRoom");
		TalkThrough("MyRoom");	// its room talk (event A03046, the provisional ending) ends in the review prompt
		Assert.True(FlagManager.Quest.IsOpen(QuestData.getRowData("A2208")));
		Tap("WindowWriteReview/okButton");
		Assert.StartsWith(store, Assert.Single(Host.OpenedUrls));
		Assert.Contains("レビューのお礼", ItemManager.getPresentTitles());
		Assert.Equal(7100, ItemManager.getPresentIds()[Array.IndexOf(ItemManager.getPresentTitles(), "レビューのお礼")]);
		Assert.NotNull(ItemData.getRowData(7100));	// an item of the master data: the present box names it
		Assert.True(Until(() => GameHost.Find("WindowWriteReview") == null, 60));
		Assert.Empty(Host.Errors);
		GameHost.Stop();

		GameHost.Boot(null, 0, NwConfig.client_ver + 1);	// a server requiring a newer app than the one installed
		Tap("SystemMessageL_Help/buttons1");
		Tap("Title/go_root/TapArea", 300);
		Tap("WindowWarning/button_confirm");
		Assert.StartsWith(store, Assert.Single(Host.OpenedUrls));
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void Job23_DataTransfer()
	{
		ToRegisteredRoom();
		SettleRoom();
		int uid = SystemSaveDataManager.SystemData.user_id;
		string name = HeroData.userData.name;
		ToSetting("機種変更");
		Tap("Inheritance/inheriButton");
		string url = null;
		Assert.True(Until(() => (url = All<WebViewObject>().SelectMany(w => w.loadedUrls).FirstOrDefault(u => u.Contains("phone_change_code"))) != null, 600), "no code page: " + Seq);
		string page = new System.Net.Http.HttpClient().GetStringAsync(url).Result;	// what the person reads on the page
		string id = Regex.Match(page, "id=\"user_id\">([^<]*)<").Groups[1].Value, code = Regex.Match(page, "id=\"code\">([^<]*)<").Groups[1].Value;
		Assert.Equal(uid.ToString(), id);
		lock (GameHost.Server.State) Assert.Equal(code, GameHost.Server.State.Users[uid].TransferCode);

		GameHost.Boot(null, GameHost.Port);	// a fresh install on another phone, same server
		Tap("SystemMessageL_Help/buttons1");
		Assert.True(Until(() => Seq == "Title" && FadeManager.Instance.IsFinish, 300));
		Assert.Equal(0, SystemSaveDataManager.SystemData.user_id);
		Func<GameObject> transfer = () => All<TitleTransButtonController>().FirstOrDefault()?.button.gameObject;
		Assert.True(Until(() => NGUIHost.CanTap(transfer()), 300));
		Assert.True(NGUIHost.Click(transfer()));
		Type("WindowTransfer/codeInput", code);
		Tap("WindowTransfer/confirmButton");	// the id left empty: refused
		Host.Frames(10);
		Assert.NotNull(GameHost.Find("WindowTransfer"));
		Assert.Null(GameHost.Find("WindowNowTransfer"));
		Type("WindowTransfer/idInput", id);
		Type("WindowTransfer/codeInput", "WRONG00000");
		Tap("WindowTransfer/confirmButton");	// a wrong code: the server refuses
		Tap("WindowTransferFail/okButton");
		Assert.Equal(0, SystemSaveDataManager.SystemData.user_id);

		Assert.True(Until(() => NGUIHost.CanTap(transfer()), 300));
		Assert.True(NGUIHost.Click(transfer()));
		Type("WindowTransfer/idInput", id);
		Type("WindowTransfer/codeInput", code);
		Tap("WindowTransfer/confirmButton");
		Tap("WindowTransferSuccess/okButton", 3000);
		Assert.Equal(uid, SystemSaveDataManager.SystemData.user_id);
		Assert.Equal(name, HeroData.userData.name);
		Assert.False(TransferSaveDataManager.IsNowTransfer());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Job21_Phone()
	{
		ToRegisteredRoom();
		SettleRoom();
		Tap("MyRoom/phoneButton");
		ButtonItem[] partners = null;
		Assert.True(Until(() => Seq == "PhoneSelect" && (partners = All<ButtonItem>()).Length > 0, 600), "no phone list: " + Seq);
		Assert.Equal(CharacterData.getOpenPhoneList().Select(p => p.character.character_name), partners.Select(b => b.label.text));
		Assert.Contains(CharacterData.getRow("H001").character_name, partners.Select(b => b.label.text));
		Assert.True(NGUIHost.Click(partners[0].button.gameObject));
		Assert.True(Until(() => Seq == "Phone" && All<PhoneItem>().Length > 0, 600), "no conversation: " + Seq);
		var phone = (Seq_Phone)SequenceManager.Instance.CurSeq;
		for (int i = 0; i < 60 && Seq == "Phone"; i++)
		{
			if (phone.buttons.activeInHierarchy) Tap("buttons/yesButton");
			else if (All<PhoneItem>().LastOrDefault() is PhoneItem row) NGUIHost.Click(row.gameObject);
			Host.Frames(20);
			if (Seq == "Phone") lines = All<PhoneItemMessage>().Select(m => Regex.Replace(m.msg.text, @"\[[0-9A-F]{6}\]", "")).ToArray();	// without the colour
		}
		Assert.Equal("MyRoom", Seq);
		Assert.Equal(new[] { "先生、聞こえますか？", "ああ、聞こえるよ。どうした？", "塔の一階を突破しました！\n次の階にも挑戦していいですか？", "はい", "ありがとうございます！がんばります！", "無理はするなよ。" }, lines.Distinct());
		Assert.Empty(Host.Errors);
	}
	[Fact]
	public void Job27_DebugMenus()
	{
		GameHost.Boot();
		Tap("SystemMessageL_Help/buttons1");
		Assert.True(Until(() => Seq == "Title" && FadeManager.Instance.IsFinish, 300));
		Assert.Null(GameHost.Find("Title/go_debug_buttons0"));	// not in a release build
		NwConfig.is_debug_mode = true;
		try
		{
			ToRegisteredRoom();
		SettleRoom();
			int uid = SystemSaveDataManager.SystemData.user_id, orb = HeroData.userData.orb;
			Tap("MyRoom/go_debug_button");
			Tap("RoomScriptDebugButton/addOrbButton");
			Assert.Equal(orb + 10000, HeroData.userData.orb);
			Tap("RoomScriptDebugButton/nextLevelButton");
			Tap("RoomScriptDebugButton/setLevelButton");
			Assert.Equal(2, HeroData.userData.level);
			Type("RoomScriptDebugButton/input", "R00000");
			Tap("RoomScriptDebugButton/talkButton");	// the room talk of that id, at once
			Assert.True(Until(() => GameHost.Find("MyRoom/talk/talkWindow/label")?.GetComponent<UILabel>().text.Length > 0, 300), "the talk did not start");
			TalkThrough("MyRoom");

			Tap("BottomMenu/settingButton");
			Tap("デバッグ/button");
			Assert.True(Until(() => GameHost.Find("WindowOptionDebug") != null, 60));
			Host.Frames(2);	// its buttons are set in Start
			Tap("WindowOptionDebug/03_Button");
			Assert.True(Until(() => Pop_OptionDebug.is_monster_1hit_down, 10));

			Tap("タイトルへ/button");
			Assert.True(Until(() => Seq == "Title" && FadeManager.Instance.IsFinish, 600));
			Tap("Title/go_debug_buttons0");
			Assert.True(Until(() => GameHost.Find("WindowTitleDebug") != null, 60));
			Host.Frames(2);
			Tap("WindowTitleDebug/04_ButtonGridOnOff");
			Type("WindowAccountInfoInput/uid1Input", uid.ToString());
			lock (GameHost.Server.State) Type("WindowAccountInfoInput/uid2Input", GameHost.Server.State.Users[uid].Id2.ToString());
			string id3 = SystemSaveDataManager.SystemData.user_id3;
			Tap("WindowAccountInfoInput/confirmButton");	// no password entered: refused, the window stays and nothing is saved
			Host.Frames(10);
			Assert.NotNull(GameHost.Find("WindowAccountInfoInput"));
			Assert.Equal(id3, SystemSaveDataManager.SystemData.user_id3);
			Type("WindowAccountInfoInput/passwordInput", "wrong-password");
			Tap("WindowAccountInfoInput/confirmButton");	// the server refuses the login
			Tap("WindowTransferFail/okButton");
			Tap("WindowTitleDebug/02_ButtonDungeonTempDel");
			Assert.True(Until(() => GameHost.Find("WindowTitleDebug") == null && Seq == "Title", 60));
		}
		finally { NwConfig.is_debug_mode = Pop_OptionDebug.is_monster_1hit_down = false; }
	}

	string[] lines = Array.Empty<string>();
}
