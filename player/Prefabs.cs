// The asset database's part: builds the prefabs the game loads by path (Resources.Load) as blank GameObjects
// carrying the game's component, its inspector references filled with blank placeholders of their types,
// and only the children the code finds by path (the table below).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Prefabs
{
	static readonly Assembly Game = typeof(NwConfig).Assembly;

	/// <summary>Resources paths whose component is not named by the path (path prefix → type).</summary>
	static readonly Dictionary<string, string> PathTypes = new(StringComparer.OrdinalIgnoreCase)
	{
		["Prefabs/UI_Sequence/BootSequence"] = "Seq_Boot",
		["Prefabs/UI_Sequence/MyRoom"] = "Seq_Room",
		["Prefabs/UI_Popup/ConnectingPopup"] = "Pop_ConnectingPopup",
		["Prefabs/UI_Popup/SystemMessage"] = "Pop_SystemMessage",
		["Prefabs/Title/LoadingEvent"] = "LoadingEventManager",
		["Prefabs/UI_Scroll/ScrollList"] = "ScrollListLight",
		["Prefabs/UI_Scroll/SettingButtonItem"] = "ButtonItem",
		["Prefabs/UI_Scroll/KoARoomButtonItem"] = "ButtonItem",
		["Prefabs/UI_Scroll/EquipUpgradeMenuButtonItem"] = "ButtonItem",
		["Prefabs/Room/HelpButtonItem"] = "ButtonItem",
		["Prefabs/UI_Scroll/RememberMemoryItem"] = "ButtonItem",
		["Prefabs/Room/ItemDetailStatus"] = "EquipDetailStatus",
		["Prefabs/Adventure/Chara/ModelNS001"] = "ModelEquipControllerMaster",	// the master's and the hero's models carry their equipment (the teacher, H001, holds the phone)
		["Prefabs/Adventure/Chara/ModelNS002"] = "ModelEquipControllerHero",
		["Prefabs/Adventure/Chara/H002"] = "ModelEquipControllerHero",	// the same models loaded by the chara's name (the result, the defeat screen)
		["Prefabs/Adventure/Chara/H001"] = "ModelEquipControllerMaster",
		["Prefabs/Adventure/Chara/"] = "Animator",
		["Prefabs/Common/EquipIcon"] = "EquipIcon",
		["Prefabs/Emoticon/emoticon0"] = "Animator",	// the sheet animations emoticon01, 02 (not emoticonPos)
		["Prefabs/UI_Scroll/PhoneSelectButtonItem"] = "ButtonItem",
		["Prefabs/UI_Popup/RoomScriptDebugButton"] = "Pop_MyRoom_TalkDebug",
	};

	/// <summary>The result pages' grid of the boxes got (10 slots).</summary>
	static readonly string[] ResultBoxes = Enumerable.Range(0, 10).Select(i => $"treasureGrid/box{i}:UISprite").ToArray();

	/// <summary>
	/// Per component type (or name of a prefab without one): what its prefab holds beyond the inspector fields. "path" a child, "path:Type" a child
	/// carrying Type, "path=Method" a child button whose onClick (or input whose onSubmit, popup list whose onChange unless the part names UIButton) calls Method of the component, "field*N" N entries
	/// for an array field (default 4), ":Type" Type on the prefab itself. A first segment naming a field starts at that field's placeholder or prefab.
	/// A trailing "!" makes the part start hidden.
	/// </summary>
	static readonly Dictionary<string, string[]> Parts = new()
	{
		["SoundUtil"] = new[] { "seList*127", "jingleList*7" },
		["Pop_SystemMessage"] = new[] { "buttons0/Label:UILabel", "buttons1/Label:UILabel", "buttons2/Label:UILabel", "buttons3/Label:UILabel" },
		["Seq_Title"] = new[] { "go_root/TapArea=titlePush", "prefab_first:TitleTransButtonController", "prefab_usual:TitleTransButtonController", "go_debug_buttons*1",
			"go_debug_buttons0=OnClickDebugButton" },
		["Seq_Boot"] = new[] { "EventRoot" },
		["Seq_FinishTutorial"] = new[] { "EventRoot" },
		["Seq_Room"] = new[] { "medalButton=MedalButton", "phoneButton=PhoneButton", "presentButton=PresentButton", "noticeButton=NoticeButton", "go_debug_button=DebugButton" },
		["RoomTalk"] = new[] { "phoneAnim=PhoneButton!" },	// the ringing phone: shown when a phone event waits
		["Seq_KoARoom"] = new[] { "expButton=NextExpButton" },
		["MenuBackGround"] = new[] { "go_debug_button=DebugButton" },
		["Pop_TitleDebug"] = new[] { "ButtonClose/Button", "01_ButtonAllSaveDel", "02_ButtonDungeonTempDel", "03_ButtonCachDel", "04_ButtonGridOnOff/Label:UILabel" },
		["Pop_OptionDebug"] = new[] { "ButtonClose/Button", "01_Button", "02_Button", "03_Button/Image/Label:UILabel" },
		["Pop_MyRoom_TalkDebug"] = new[] { "addOrbButton=AddOrb", "prevLevelButton=prevLevelButton", "nextLevelButton=nextLevelButton", "setLevelButton=setLevelButton",
			"finishTutorialButton=FinishTutorial", "talkButton=TalkStartFromInput", "eventButton=EventStartFromInput", "textSpeed1=BeginTextSpeed", "textSpeed2=ScrollTextSpeed",
			"textSpeed3=FinishTextSpeed", "openSpeed=OpenSpeed", "closeSpeed=CloseSpeed", "questOpen=AllQuestOpen", "addMedalButton=AddMedal", "meatEraserButton=MeatEraser",
			"addGemButton=AddGem", "memoryQuestButton=MemoryQuest", "universalButton=OnClickUniversalDebugButton", "closeButton=Close" },	// a setting's button is its label
		["ModelEquipControllerMaster"] = new[] { ":Animator" },
		["Seq_Support"] = new[] { "questionButton=Question_Button", "supportButton=Support_Button", "go_debug_buttons*2", "go_debug_buttons0=Debug_ShowWebView",
			"go_debug_buttons1=Debug_ShowDefaultWeb" },
		["Pop_ItemDetailsTest"] = new[] { "itemDetailButton=ItemDetail", "fourButton=FourButton", "twoButton=TwoButton" },
		["Pop_WindowWriteReview"] = new[] { "okButton=OnClickOK", "noButton=OnClickNO" },
		["Seq_Inheritance"] = new[] { "guideButton=GuideButton", "inheriButton=InheriButton" },
		["Pop_WindowTransfer"] = new[] { "codeInput:UIInput=OnSubmitCode", "idInput:UIInput=OnSubmitId", "confirmButton=OnClickConfirm", "cancelButton=OnClickCancel" },
		["Pop_WindowTransferFail"] = new[] { "okButton=OnClickOK" },
		["Pop_WindowTransferSuccess"] = new[] { "okButton=OnClickOK" },
		["Pop_WindowConfirm"] = new[] { "okButton=OnClickOK" },
		["Pop_WindowAccountInfoInput"] = new[] { "uid1Input:UIInput=OnSubmitUid1", "uid2Input:UIInput=OnSubmitUid2", "passwordInput:UIInput=OnSubmitPassword",
			"confirmButton=OnClickConfirm", "cancelButton=OnClickCancel" },
		["Seq_Phone"] = new[] { "buttons/yesButton=YesButton", "buttons/noButton=NoButton" },
		["PhoneItem"] = new[] { ":UIButton" },
		["Seq_Ending"] = new[] { "PanelTower:EndingTowerManager!", "PanelTower/Tower3D:EndingTower3DManager", "PanelTower/Tower3D/Models/Field:TowerFieldManager",
			"PanelTower/Tower3D/Models/Chara:TowerHeroManager", "PanelTower/Tower3D/Models/Chara:TowerNPCManager", "PanelTower/FadePanel:TowerFadePanelManager", "PanelDungeon" },
		["Pop_LoginBonus"] = new[] { "closeButton=OnClickClose" },
		["Pop_WindowWarning"] = new[] { "label_title:UILabel", "label_description:UILabel", "button_confirm:BoxCollider" },
		["LoadingEventManager"] = new[] { "Message/Yuusya:LoadingMessageManager", "Message/Father:LoadingMessageManager", "Character/Yuusya", "Character/Father" },
		["Pop_AreaSelect"] = new[] { "typeButtons*5", "selectTF/upper", "selectTF/downner", "window/backButton=BackButton" },
		["Pop_WindowStartPlay"] = new[] { "continueButton=OnClickContinue", "label_new_play=OnClickNew", "backButton=OnClickBack" },	// the new round's button is its label
		["Pop_WindowStartPlayConfirm"] = new[] { "label_new_play_1=OnClickYes", "noButton=OnClickNo" },
		["QuestSelect"] = new[] { "goButton=GoButton", "backButton=BackButton" },
		["Pop_QuestResult"] = new[] { "resultPage:QuestResultEXP", "levelupPage:QuestResultLevelup", "itemPage:QuestResultItems", "commentPage:QuestResultComment", "window/next=NextPage" },
		["QuestResultEXP"] = ResultBoxes.Concat(new[] { "message2#text=獲得経験値 {0}　獲得メダル {1}", "message4#text={0}の獲得オーブ {1}" }).ToArray(),	// the lines the page formats
		["QuestResultItems"] = ResultBoxes,
		["Pop_NameEntry"] = new[] { "input#characterLimit=8" },	// 最大全角８文字
		["Pop_GachaSystemMessage"] = new[] { "buttons1/singleButton/Label:UILabel", "buttons1/multiButton/Label:UILabel", "buttons1/longButton/Label:UILabel",
			"buttons2/singleButton/Label:UILabel", "buttons2/multiButton/Label:UILabel", "buttons2/longButton/Label:UILabel", "closeButton=Close" },	// too few gems or medals: no draw, its close
		["Seq_GachaAnim"] = new[] { "capsules*6", "KoA_Root:GachaShadowController", "Master_Root:GachaShadowController", "KoA_Prefab:ModelEquipControllerHero",
			"KoA_Prefab/Bone Pelvis", "KoA_Prefab/circleShadow", "Master_Prefab:ModelEquipControllerMaster", "Master_Prefab/Bone Pelvis", "Master_Prefab/circleShadow" },
		["Seq_MedalTradeList"] = new[] { "totalBonus:MedalTrade_TotalBonus", "tradeList:MedalTrade_TradeList", "totalList:MedalTrade_TotalList" },
		["MedalTrade_TotalBonus"] = new[] { "getButton=BackButton" },	// receives the bonus (the screen hides the back button)
		["MedalTrade_TradeList"] = new[] { "totalButton=TotalButton" },
		["MedalTrade_TotalList"] = new[] { "tradeButton=TradeButton" },
		["EquipIcon"] = new[] { "button:BoxCollider" },
		["EquipDetail"] = Enumerable.Range(0, 11).Select(i => $"buttons{i}/Label:UILabel").Prepend("buttons*11").ToArray(),
		["ModelEquipControllerHero"] = new[] { "model:Animator", "Dummy_effectPos" },	// where a battle's effects on the hero show
		["ModelEquipControllerMaster"] = new[] { "model:Animator" },
		["Seq_EquipBox"] = new[] { "itemGrid#maxPerLine=5", "tabGrid/tab0:UISprite=WeaponTab", "tabGrid/tab1:UISprite=ShieldTab",
			"tabGrid/tab2:UISprite=ArmorTab", "tabGrid/tab3:UISprite=HelmTab", "tabGrid/tab0#spriteName=WeaponTab", "tabGrid/tab1#spriteName=ShieldTab",
			"tabGrid/tab2#spriteName=ArmorTab", "tabGrid/tab3#spriteName=HelmTab", "okButton=OkButton", "sortList=SortButton", "sortList=SortListCloseSound",
			"sortList:UIButton=SortListSound", "prevButton=PrevPage", "nextButton=NextPage" },	// a choice of the sort list sorts (its close sound); a tap on it opens or closes it (its sound)
		["Seq_EquipChange"] = new[] { "buttonClose=BackButton", "buttonAutoEquip=OnClickAutoEquipButton", "buttonSeries=OnClickSeriesButton" },
		["Seq_ItemBox"] = new[] { "itemGrid#maxPerLine=5", "tabGrid/tab0:UISprite=EventTab", "tabGrid/tab1:UISprite=ItemTab", "tabGrid/tab0#spriteName=EventTabLong",
			"tabGrid/tab1#spriteName=ItemTabLong", "sortList=SortButton", "prevButton=PrevPage", "nextButton=NextPage", "go_debug_button=Debug_AddItem" },
		["Pop_ItemDetail"] = new[] { "arrows/left=PrevPage", "arrows/right=NextPage", "closeButton=Close" },	// a library's card has no other way out
		["Pop_MonsterDetail"] = new[] { "closeButton=Close" },
		["Pop_ItemShop"] = new[] { "closeButton=Close" },
		["Seq_EquipLibrary"] = new[] { "itemGrid#maxPerLine=5", "tabGrid/tab0:UISprite=WeaponTab", "tabGrid/tab1:UISprite=ShieldTab",
			"tabGrid/tab2:UISprite=ArmorTab", "tabGrid/tab3:UISprite=HelmTab", "tabGrid/tab0#spriteName=WeaponTab", "tabGrid/tab1#spriteName=ShieldTab",
			"tabGrid/tab2#spriteName=ArmorTab", "tabGrid/tab3#spriteName=HelmTab", "prevButton=PrevPage", "nextButton=NextPage", "searchButton=SearchButton",
			"go_debug_buttons*2", "go_debug_buttons0=Debug_OpenClose", "go_debug_buttons1=Debug_ItemLib" },
		["Seq_MonsterLibrary"] = new[] { "itemGrid#maxPerLine=5", "prevButton=PrevPage", "nextButton=NextPage", "searchButton=SearchButtonTest", "go_debug_buttons*1",
			"go_debug_buttons0=Debug_OpenClose" },
		["EquipSeriesListItem"] = new[] { "go_buttons3=OnClickEquip" },	// the OK state's button equips the set
		["Seq_EquipSell"] = new[] { "sellButton=SellButton" },
		["Seq_EquipEnhance"] = new[] { "okButton=CompositionButton", "backButton=BackButton", "go_debug_buttons*1", "go_debug_buttons0=DebugButton" },
		["Seq_EquipEvolution"] = new[] { "okButton=CompositionButton", "go_debug_buttons*1", "go_debug_buttons0=DebugButton" },
		["Seq_EquipEnhanceResult"] = new[] { "okButton=OkButton" },
		["Seq_MoneyCheck"] = new[] { "buttons*2", "buttons0/Label:UILabel", "buttons1/Label:UILabel" },
		["Seq_Adventure"] = new[] { "PanelDungeon/AdventureEvent:AdventureEventManager", "PanelDungeon/HUD/GutsIncDec:DungeonGutsIncDecDispController", "PanelDungeon/Slot:SlotManager", "PanelDungeon/Teacher:TeacherData", "PanelDungeon/HUD/StepCountGuide/TR/Offset/Count:UILabel", "PanelDungeon/HUD/StepCountGuide/BR/Offset/Count:UILabel",
			"PanelDungeon/HUD/StepCountGuide/TL/Offset/Count:UILabel", "PanelDungeon/HUD/StepCountGuide/BL/Offset/Count:UILabel", "PanelTower/Tower3D:Tower3DManager", "PanelTower/Battle3D:Battle3DManager", "PanelTower/TowerData:TowerData",
			"PanelTower/HUD/Panel_Far/UnderHUDs/ButtonMenu=OnClickMenuButton", "PanelTower/HUD/Panel_Far/UnderHUDs/ButtonMiniMap=OnClickMiniMapButton", "PanelTower/HUD/Panel_Near/BattleHUDs/Frame/pos/Sp_Frame:UISprite", "PanelTower/HUD/Panel_Near/BattleHUDs/Frame/pos/Sp_Mask:UISprite", "PanelTower/HUD/Panel_Near/BattleHUDs/Frame/pos/TR", "PanelTower/HUD/Panel_Near/BattleHUDs/Frame/pos/TL", "PanelTower/HUD/Panel_Near/BattleHUDs/Frame/pos/BR", "PanelTower/HUD/Panel_Near/BattleHUDs/Frame/pos/BL",
			"PanelTower/HUD/Panel_Near/BattleHUDs/GUTSGauge/guts:MeshRenderer",
			"PanelTower/HUD/Panel_Near/UpperHUDs/ItemsCount", "PanelTower/HUD/Panel_Near/UpperHUDs/TreasureCount",
			"PanelTower/HUD/Panel_Far/UnderHUDs/ItemsCount/Label_step1:UILabel", "PanelTower/HUD/Panel_Far/UnderHUDs/ItemsCount/Label_step2:UILabel",
			"PanelTower/HUD/Panel_Far/UnderHUDs/ItemsCount/Label_countOrb:UILabel", "PanelTower/HUD/Panel_Far/UnderHUDs/ItemsCount/Label_countHammer:UILabel",
			"PanelTower/HUD/Panel_Far/UnderHUDs/ItemsCount/Label_countKey:UILabel", "PanelTower/HUD/Panel_Far/UnderHUDs/ItemsCountMindDungeon/Label_countKey_A:UILabel",
			"PanelTower/HUD/Panel_Far/UnderHUDs/ItemsCountMindDungeon/Label_countKey_B:UILabel", "PanelTower/HUD/Panel_Far/UnderHUDs/ItemsCountMindDungeon/Label_countKey_C:UILabel",
			"PanelTower/HUD/Panel_Far/UnderHUDs/ItemsCountMindDungeon/Label_countHammer:UILabel", "PanelTower/HUD/Panel_Far/UnderHUDs/ItemsCountMindDungeon/Label_countGem:UILabel" },
		["DungeonGutsIncDecDispController"] = new[] { "LabelRoot", "label_prefab/Label:UILabel" },	// the guts gained or lost, shown as a rising label
		["SlotManager"] = new[] { "go_camera_root:Camera", "go_camera_root:SlotCameraManager" }	// the slot's camera; each slot's monster and three reels
			.Concat(new[] { "go_slot_prefab", "go_slot_prefab_2" }.SelectMany(s => new[] { "slotMonster", "center", "left", "right" }.Select(r => s + "/" + r + ":Animator"))).ToArray(),
		["Battle3DManager"] = new[] { "Models/Chara:BattleHeroManager", "Models/Chara:BattleMonsterManager", "Models/Chara/Yuusya/Offset/circleShadow", "Models/Chara/Monster/Offset",
			"go_camera_prefab/Camera_Battle:Camera", "Models/Effect", "MedalGet:BattleMedalGetManager" },	// the medals a won fight gives, popped over the monster
		["BattleFieldManager"] = new[] { "Offset" },
		["BattleHeroManager"] = new[] { "Sword", "Arrow", "Magic" }.SelectMany(w => new[] { 1, 2, 3 }.Select(i => $"weapon_effect_prefab/eff_Buff{w}0{i}")).ToArray(),	// the boost effects on the weapon
		["DungeonRoomManager"] = Enumerable.Range(1, 24).Select(i => $"go_room3D_prefab/{"ABCD"[(i - 1) / 6]}/wall{i:d2}").Prepend("go_room3D_prefab/Room").ToArray(),	// the walls' door places (6 a wall)
		["DungeonRoomFloorManager"] = new[] { "prefab_panel:DungeonRoomFloorPanelController", "prefab_panel/DoorEffects/DoorRight_U:UISprite", "prefab_panel/DoorEffects/DoorRight_R:UISprite",
			"prefab_panel/DoorEffects/DoorRight_D:UISprite", "prefab_panel/DoorEffects/DoorRight_L:UISprite" },
		["DungeonRoomFloorPanelController"] = new[] { "sp_line#spriteName=RouteLine_Y" },	// the route line's sprite, named base_colour as SetColor reads it
		["MiniMapManager"] = new[] { "prefab_floor:MiniMapFloorManager" },	// the mini map: a floor's rooms, each with its doors (6 a wall) and 36 panels
		["MiniMapFloorManager"] = new[] { "prefab_room:MiniMapRoomManager" },
		["MiniMapRoomManager"] = new[] { "up_doors*6", "rg_doors*6", "dw_doors*6", "lf_doors*6", "floor*36" },
		["DungeonNPCManager"] = new[] { "prefab_npc:DungeonNPCController" },
		["Pop_DungeonTalk"] = new[] { "ButtonClose/Button", "ButtonOK/Button", "go_face:UISprite" },
		["Pop_DungeonMessage"] = new[] { "ButtonClose/Button", "ButtonOK/Button" },
		["Pop_DungeonMenu"] = new[] { "ButtonClose/Button", "Contents/01_item", "Contents/02_exit", "go_debug_button/Image/Label:UILabel" },
		["Pop_DungeonItem"] = new[] { "ButtonClose/Button" },
		["Pop_DungeonExit"] = new[] { "ButtonClose/Button", "Contents/01/Buttons/01_return", "Contents/01/Buttons/02_cancel" },
		["BoostMenuWindowManager"] = new[] { "ButtonDecide=OnDecide" },
		["Pop_MemoryQuest"] = new[] { "window/NextButton=NextButton", "window/PrevButton=PrevButton" },
		["Pop_MemoryQuestConfirm"] = new[] { "window/NextButton=NextButton", "window/PrevButton=PrevButton" },
		["Pop_RememberMemory"] = new[] { "window/detail/GotoButton=GotoQuest", "window/BackButton=BackButton" },
		["Seq_QuestSelectMemory"] = new[] { "okButton=OKButton", "cancelButton=CancelButton" },
		["Pop_DungeonContinue"] = new[] { "Message:UILabel", "Buttons/01_No", "Buttons/02_Yes" },
		["Pop_DungeonContinueNoConfirm"] = new[] { "Message:UILabel", "Buttons/01_No", "Buttons/02_Yes" },
		["Pop_DungeonContinueBuyItem"] = new[] { "Message:UILabel", "Buttons/01_No", "Buttons/02_Yes" },
		["Pop_WindowGeneral"] = new[] { "Button_Yes", "Button_No", "message:UILabel" },
		["BattleBoostMenuManager3"] = new[] { ":BoostButtonManager3" },
		["BoostButtonManager3"] = new[] { "BoostSword:Animator", "BoostArrow:Animator", "BoostMagic:Animator" }	// each weapon's count buttons 0-3 and its top count
			.Concat(new[] { "BoostSword", "BoostArrow", "BoostMagic" }.SelectMany(w => new[] { "0", "1", "2", "3" }.Select(i => w + "/button_boost_Each/button" + i + ":BoostButtonController3")
			.Append(w + "/button_boost_Each/text_top_num_ex:UILabel"))).ToArray(),
		["emoticonPos"] = new[] { "emoticon_TopTL", "emoticon_TopTR", "emoticon_TopML", "emoticon_SideTL", "emoticon_SideTR", "emoticon_SideML" },
		["ButtonItem"] = new[] { ":UIWidget" },	// a list row: its height is the widget's
		["main"] = new[] { "topStatusPrefab:TopStatus", "bottomMenuPrefab:BottomMenu", "menuBGPrefab:MenuBackGround" },
	};

	/// <summary>Per component type: inspector references between its parts (field.member = other field), e.g. the label an input shows its text in.</summary>
	static readonly Dictionary<string, (string Field, string Member, string Value)[]> Links = new()
	{
		["Pop_NameEntry"] = new[] { ("input", "label", "myName") },
		// "parent": the field's object sits under the child named by the value (the room's badges on their buttons); "at": it is the child at the value's path
		["Seq_Room"] = new[] { ("alertMedal", "parent", "medalButton"), ("alertPhone", "parent", "phoneButton"), ("alertPresent", "parent", "presentButton"), ("alertNotice", "parent", "noticeButton") },
		["Pop_DungeonMenu"] = new[] { ("go_debug_button", "at", "Contents/debug_enemy_death") },	// the debug buttons the code shows in debug mode
		["Pop_DungeonExit"] = new[] { ("go_debug_button", "at", "Contents/01/Buttons/debug_success") },
		["BattleMedalGetManager"] = new[] { ("label_medal_count", "parent", "go_medal_root") },	// the count shows and hides with its root
	};

	/// <summary>Host.ResourceFactory: the asset for a Resources path, or null.</summary>
	public static UnityEngine.Object Load(string path)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		Type type = TypeFor(path, name);
		if (path.StartsWith("Texture/", StringComparison.OrdinalIgnoreCase)) return new Texture2D(1, 1) { name = name };
		if (type == null && !path.StartsWith("Prefabs/", StringComparison.OrdinalIgnoreCase)) return Text(name);
		if (!path.StartsWith("Prefabs/UI_Scroll/", StringComparison.OrdinalIgnoreCase)) return Host.BuildAsset(() => Build(name, type));
		return Host.BuildAsset(() => { var go = Build(name, type); if (go.GetComponent<UIWidget>() == null) go.AddComponent<UIWidget>(); return go; });	// a list row: its widget gives the row height
	}

	/// <summary>The folder whose files are served as text resources by file name (the master data folder).</summary>
	public static string DataDir = GameServer.Cdn.FindDataDir();

	static TextAsset Text(string name)
	{
		string file = System.IO.Directory.Exists(DataDir) ? System.IO.Directory.GetFiles(DataDir, "*", System.IO.SearchOption.AllDirectories)
			.FirstOrDefault(f => System.IO.Path.GetFileName(f) == name || System.IO.Path.GetFileNameWithoutExtension(f) == name) : null;
		return file == null ? null : new TextAsset(System.IO.File.ReadAllText(file)) { name = name };
	}

	static Type TypeFor(string path, string name)
	{
		foreach (var kv in PathTypes.OrderByDescending(kv => kv.Key.Length))
			if (path.StartsWith(kv.Key, StringComparison.OrdinalIgnoreCase)) return Find(kv.Value);
		if (path.StartsWith("Prefabs/UI_Sequence/", StringComparison.OrdinalIgnoreCase)) return Find("Seq_" + name);
		if (path.StartsWith("Prefabs/UI_Popup/", StringComparison.OrdinalIgnoreCase))
			return Find("Pop_" + name) ?? (name.StartsWith("Window") ? Find("Pop_" + name.Substring(6)) : Find("Pop_Window" + name)) ?? Find(name);
		return Find(name);
	}

	/// <summary>A game component type by name (null if it is not in the build).</summary>
	public static Type Find(string name)
	{
		Type t = Game.GetType(name) ?? typeof(UIWidget).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name);
		return Placeable(t) ? t : null;
	}

	static bool Placeable(Type t) => t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters;

	/// <summary>A GameObject named name carrying type (if any) with its inspector fields and parts filled.</summary>
	public static GameObject Build(string name, Type type)
	{
		var go = new GameObject(name);
		if (type != null)
		{
			if (type.Name.StartsWith("Pop_") || type.Name.StartsWith("Seq_")) go.AddComponent<UIPanel>();
			Fill(go.AddComponent(type), 0);
		}
		else if (Parts.TryGetValue(name, out var parts))
			foreach (string p in parts) Child(go, p);
		return go;
	}

	/// <summary>Fills the inspector fields of c (public or [SerializeField] of Object types) with blank placeholders, then adds its parts.</summary>
	public static void Fill(Component c, int depth)
	{
		if (c == null || c.GetType().Assembly != Game || depth > 3) return;
		var go = c.gameObject;
		Parts.TryGetValue(c.GetType().Name, out var parts);
		parts ??= Array.Empty<string>();
		var prefabs = new Dictionary<string, GameObject>();
		for (Type t = c.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.GetValue(c) is UnityEngine.Object) continue;
				Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
				if (ft == typeof(string)) { f.SetValue(c, f.GetValue(c) ?? ""); continue; }
				if (ft.IsClass && ft.Assembly == Game && ft.IsDefined(typeof(SerializableAttribute)) && ft.GetConstructor(Type.EmptyTypes) != null)
				{	// a serializable class field: Unity makes the instance; its Object fields are children of a child named after the field
					object o = f.GetValue(c) ?? Activator.CreateInstance(ft);
					foreach (var g in ft.GetFields(BindingFlags.Instance | BindingFlags.Public))
						if (g.GetValue(o) == null && Placeholder(Child(go, f.Name), g.Name, g.FieldType, depth, prefabs) is object v) g.SetValue(o, v);
					f.SetValue(c, o);
					continue;
				}
				if (et == null)
				{
					string typed = !ft.IsAbstract ? null : parts.FirstOrDefault(p => p.StartsWith(f.Name + ":"));	// an abstract field: the part names its type
					var v = Placeholder(go, f.Name, typed != null ? Find(typed.Substring(f.Name.Length + 1)) : ft, depth, prefabs);
					if (v != null) f.SetValue(c, v);
					continue;
				}
				if (f.GetValue(c) is Array sized && ft.IsArray && sized.Length > 0 && sized.GetValue(0) == null && typeof(UnityEngine.Object).IsAssignableFrom(et))
				{	// an array the script sizes itself: the prefab fills its entries
					for (int i = 0; i < sized.Length; i++) sized.SetValue(Placeholder(go, f.Name + i, et, depth, prefabs), i);
					continue;
				}
				if (f.GetValue(c) != null) continue;
				string count = parts.FirstOrDefault(p => p.StartsWith(f.Name + "*"));
				bool plain = et.IsClass && et.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(et) && et.GetConstructor(Type.EmptyTypes) != null;
				int n = et != typeof(GameObject) && !plain && !Placeable(et) && Blank(et) == null ? 0 : count != null ? int.Parse(count.Substring(f.Name.Length + 1)) : 4;
				var list = (IList)(ft.IsArray ? Array.CreateInstance(et, n) : Activator.CreateInstance(ft));
				for (int i = 0; i < n; i++)
				{
					var v = plain ? Plain(Child(go, f.Name + i), et, depth, prefabs) : Placeholder(go, f.Name + i, et, depth, prefabs);
					if (ft.IsArray) list[i] = v; else list.Add(v);
				}
				f.SetValue(c, list);
			}
		foreach (string p in parts) if (!p.Contains('*')) AddPart(c, p, prefabs, depth);
		if (Links.TryGetValue(c.GetType().Name, out var links))
			foreach (var (field, member, value) in links)
			{
				object target = c.GetType().GetField(field).GetValue(c);
				if (member == "parent") ((target as Component)?.transform ?? ((GameObject)target).transform).parent = Child(go, value).transform;
				else if (member == "at") { ((GameObject)target).transform.parent = Child(go, value.Substring(0, value.LastIndexOf('/'))).transform; ((GameObject)target).name = value.Substring(value.LastIndexOf('/') + 1); }
				else target.GetType().GetField(member).SetValue(target, c.GetType().GetField(value).GetValue(c));
			}
	}

	/// <summary>An entry of a [Serializable] class list: its Object fields filled with placeholders under holder.</summary>
	static object Plain(GameObject holder, Type t, int depth, Dictionary<string, GameObject> prefabs)
	{
		object v = Activator.CreateInstance(t);
		foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
			if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) f.SetValue(v, Placeholder(holder, f.Name, f.FieldType, depth, prefabs));
		return v;
	}

	static object Placeholder(GameObject parent, string name, Type ft, int depth, Dictionary<string, GameObject> prefabs)
	{
		if (ft == typeof(GameObject))
		{
			if (name.StartsWith("go_debug")) { var d = Child(parent, name); d.SetActive(false); return d; }	// debug-only: shown by the code in debug mode
			if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0) return Child(parent, name);
			var p = Host.CreatePrefab(name);
			prefabs[name] = p;
			return p;
		}
		if (ft == typeof(Transform)) return Child(parent, name).transform;
		if (ft.IsAbstract && typeof(Component).IsAssignableFrom(ft))	// an abstract part: the prefab holds its one concrete kind
			ft = Game.GetTypes().Where(t => ft.IsAssignableFrom(t) && Placeable(t)).SingleOrDefault() ?? ft;
		if (!Placeable(ft)) return Blank(ft);
		if (ft.Name.StartsWith("Pop_") || ft.Name.StartsWith("Seq_"))	// a screen's parts refer to the screen they are on
			for (Transform t = parent.transform; t != null; t = t.parent)
				if (t.GetComponent(ft) is Component own) return own;
		if (depth >= 2 && ft.Assembly == Game) return null;	// past the depth the factory fills: left unset, not half-made
		var c = Child(parent, name).AddComponent(ft);
		Fill(c, depth + 1);
		return c;
	}

	/// <summary>A blank asset of a non-component Object type (an empty clip, texture, material), or null.</summary>
	static UnityEngine.Object Blank(Type t)
	{
		if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(1, 1);
		if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsAbstract || t == typeof(TextAsset) || t.GetConstructor(Type.EmptyTypes) == null) return null;
		return (UnityEngine.Object)Activator.CreateInstance(t);
	}

	static GameObject Child(GameObject parent, string name)
	{
		var t = parent.transform.Find(name);
		if (t != null) return t.gameObject;
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static void AddPart(Component c, string spec, Dictionary<string, GameObject> prefabs, int depth)
	{
		if (spec.Contains('#'))
		{	// "child#field=value": an inspector value of the child's component
			string[] a = spec.Split('#', '=');
			foreach (Component k in Child(c.gameObject, a[0]).GetComponents<Component>())
				if (k.GetType().GetField(a[1]) is FieldInfo f) f.SetValue(k, Convert.ChangeType(a[2], f.FieldType));
				else if (k.GetType().GetProperty(a[1]) is PropertyInfo q) q.SetValue(k, Convert.ChangeType(a[2], q.PropertyType));
			return;
		}
		string method = null, type = null;
		bool hidden = spec.EndsWith("!");	// a part the code shows itself
		spec = spec.TrimEnd('!');
		int i = spec.IndexOf('=');
		if (i >= 0) { method = spec.Substring(i + 1); spec = spec.Substring(0, i); }
		i = spec.IndexOf(':');
		if (i >= 0) { type = spec.Substring(i + 1); spec = spec.Substring(0, i); }
		var segs = spec.Split('/');
		GameObject go = prefabs.TryGetValue(segs[0], out var p) ? p : spec.Length == 0 ? c.gameObject : Child(c.gameObject, segs[0]);
		for (int k = 1; k < segs.Length; k++) go = Child(go, segs[k]);
		if (type != null)
		{
			Type t = Find(type);
			if (t != null && go.GetComponent(t) == null) Fill(go.AddComponent(t), depth + 1);
		}
		if (hidden) go.SetActive(false);
		if (method != null && go.GetComponent<UIInput>() is UIInput input)	// an input's Done (onSubmit) calls Method
			EventDelegate.Add(input.onSubmit, new EventDelegate((MonoBehaviour)c, method));
		else if (method != null && type != "UIButton" && go.GetComponent<UIPopupList>() is UIPopupList list)	// a popup list's choice (onChange) calls Method
			EventDelegate.Add(list.onChange, new EventDelegate((MonoBehaviour)c, method));
		else if (method != null)
		{
			var b = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
			if (go.GetComponent<BoxCollider>() == null) go.AddComponent<BoxCollider>();
			EventDelegate.Add(b.onClick, new EventDelegate((MonoBehaviour)c, method));
		}
	}
}
