/*
 * Stores the game's state in PlayerPrefs as JSON strings under fixed keys: a main save, and a
 * separate set of keys for a dungeon run that was interrupted. saveStatus writes hero_json and the
 * tutorial, and has FlagManager, CharacterData, ItemManager, MedalData, Seq_MonsterLibrary and
 * GameLog save their own data, then flushes. loadStatus loads those managers, then takes one of
 * three paths: a forced new game, a restore from hero_json, or default data. For a suspended
 * dungeon, saveDungeonTemporary1st runs at quest selection and saveDungeonTemporary at later save
 * points. The check methods test whether those keys are present, the load methods restore from
 * them, and deleteDungeonTemporary removes them. Every member is static, so all state lives in
 * PlayerPrefs or in other classes' static fields.
 */
using System;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// セーブデータ管理クラス
/// </summary>
public class SaveDataManager : MonoBehaviour
{
	/// <summary>
	/// Only hero_json is checked. Other keys can exist without it and this still returns false.
	/// </summary>
	public static bool checkExistData() {
		if (PlayerPrefs.HasKey("hero_json")) {
			return true;//データある
		}
		return false;//データ無し
	}

	public static void saveStatus() {
		HeroData.Data data = HeroData.userData;
		string hero_json = JsonUtil.ToJson(data);
		PlayerPrefs.SetString("hero_json",hero_json);

		saveTutorial();
		FlagManager.Save();
		CharacterData.PhoneSave();
		ItemManager.Save();
		MedalData.Save();
		Seq_MonsterLibrary.Save();
		GameLog.Save();

		// The Set calls above only change PlayerPrefs in memory, and this one Save writes
		// everything to storage together.
		PlayerPrefs.Save();
	}
	
	//データ読み込み
	//新規データの場合はtrueを返却
	public static bool loadStatus() {
		bool is_new_play = false;
		
		// An absent key gives an empty string, so json.Length is what separates an existing save
		// from no save below.
		string json = PlayerPrefs.GetString("hero_json",string.Empty);

		FlagManager.Load();//フラグ情報をロード
		CharacterData.PhoneLoad();//phone情報をロード
		GameLog.Load();
		ItemManager.Load();//所持アイテム情報のロード
		MedalData.Load();//メダル情報ロード
		Seq_MonsterLibrary.Load();//魔獣情報


		//RC v0.5 追加 タイトルで新規ゲームを選んだときは、必ず上書きする
        if( SystemSaveDataManager.SystemData.select_new_game == 1 && Seq_Title.is_start_new_game )
        {
            // This branch runs only when select_new_game is 1 and the title screen flagged a new
            // game. It overrides any existing save.
            FlagManager.newGame();// フラグ情報を新規ゲーム
			CharacterData.newGame();// キャラクター情報を新規ゲーム

            //ここでキャラウィンドウの表示情報が前のデータから引き継がないようにしている
            deleteDungeonTemporary();
            AdventureEventManager.ResetSaveData();
            // The old hero data is kept and then reset by HeroData.newGame. With no hero_json,
            // saveStatus writes whatever HeroData.userData already holds.
            if( json.Length > 0 )
            {
                HeroData.userData = JsonUtil.ToObject<HeroData.Data>( json );
                HeroData.newGame();
            }

            saveStatus();

            // ゲームした回数の表示
            // ゲームしてたら+1
            int new_game_round = SystemSaveDataManager.SystemData.game_round;
            // For example, a game_round of 3 passes 4.
            SystemSaveDataManager.IncrementGameRound( new_game_round + 1 );

            SystemSaveDataManager.SaveResetSelectNewGame();
        }
        //JSONを読み込んで情報を更新
        else if(json.Length>0){
			HeroData.Data data = JsonUtil.ToObject<HeroData.Data>(json);
			HeroData.userData = data;

			string tutorial = PlayerPrefs.GetString("tutorial",string.Empty);
			TutorialManager.status = JsonUtil.ToObject<TutorialManager.Status>(tutorial);

            //RC v0.5.1 変更箇所
            is_new_play = false;
		}		
		//データがない場合はデフォルトデータを保存
		else{
			// The defaults are saved at once, so checkExistData returns true afterwards. Only this
			// branch makes loadStatus return true.
			HeroData.initStatus(true);
			TutorialManager.Instance.SetInitialData();
			saveStatus();	
			is_new_play = true;
		}

		return is_new_play;
	}

	public static void initStatus() {
		// The main and temporary keys are removed first, so the manager loads below read cleared
		// storage before everything is saved again.
		PlayerPrefs.DeleteKey("flags_other");
		PlayerPrefs.DeleteKey("cleared_event");
		PlayerPrefs.DeleteKey("phone_open_flags");
		PlayerPrefs.DeleteKey("item_json");
		PlayerPrefs.DeleteKey("known_item_list");
		PlayerPrefs.DeleteKey("reserve_present_json");
		PlayerPrefs.DeleteKey("received_presentbox");
		PlayerPrefs.DeleteKey("viewed_news_list");
		PlayerPrefs.DeleteKey("medal_total_bonus_receipted");
		PlayerPrefs.DeleteKey("known_monster_list");
		PlayerPrefs.DeleteKey("hero_json");
		PlayerPrefs.DeleteKey("tutorial");
		PlayerPrefs.DeleteKey("prev_quest_id");
		PlayerPrefs.DeleteKey("starting_event_id");
		PlayerPrefs.DeleteKey("dungeon_temporary_q_id");
		PlayerPrefs.DeleteKey("teacher_data_json");//主人公データ余計なものは削除、エラー回避
		PlayerPrefs.DeleteKey("dungeon_json");
		PlayerPrefs.DeleteKey("dungeon_random_json");
		PlayerPrefs.DeleteKey("tower_hero_json");
		PlayerPrefs.DeleteKey("dungeon_ex_json");

		FlagManager.Load();//フラグ情報をロード
		CharacterData.PhoneLoad();//phone情報をロード
		GameLog.Load();
		ItemManager.Load();
		MedalData.Load();//メダル情報ロード
		Seq_MonsterLibrary.Load();
		
		HeroData.initStatus(false);//HeroDataだけ初期化
		TutorialManager.Instance.SetInitialData();//チュートリアル
		
		saveStatus();//全セーブ
	}

	/// <summary>
	/// Writes and flushes only the hero data; the other managers' keys are left as they are.
	/// </summary>
	public static void saveHeroData() {
		HeroData.Data data = HeroData.userData;
		string json = JsonUtil.ToJson(data);
		PlayerPrefs.SetString("hero_json",json);

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Base64変換した文字列をデコードして返却
	/// </summary>
	private static string FromBase64(string s) {
		// Decodes the Base64 into bytes and reads them as UTF-8. Convert.FromBase64String throws
		// FormatException for input that is not valid Base64.
		return Encoding.UTF8.GetString(Convert.FromBase64String(s));
	}

	/// <summary>
	/// 文字列読み込み
	/// </summary>
	public static string LoadString( string key, string default_value = "" )
	{
		// Each of these loaders returns default_value when the key is absent.
		return PlayerPrefs.GetString( key, default_value );
	}

	/// <summary>
	/// 数値読み込み
	/// </summary>
	public static int LoadInt( string key, int default_value = 0 )
	{
		return PlayerPrefs.GetInt( key, default_value );
	}

	/// <summary>
	/// 実数読み込み
	/// </summary>
	public static float LoadFloat( string key, float default_value = 0f )
	{
		return PlayerPrefs.GetFloat( key, default_value );
	}


	//セーブデータの書き換えとか
	public static void reInit() {
		Debug.Log("reInit()");
		// After every key is deleted, loadStatus finds no hero_json and, unless the new-game
		// conditions hold, creates and saves default data.
		PlayerPrefs.DeleteAll();
		loadStatus();
	}
	
	public static void reSet() {
		Debug.Log("reInit()");
		// Unlike reInit, this does not reload, so the in-memory state stays as it was until the
		// next load.
		PlayerPrefs.DeleteAll();
	}
	
	public static void NewPlay() {

		// Only these three flag keys are cleared. The hero is reset and everything is saved only
		// when hero_json exists; otherwise nothing is written.
		PlayerPrefs.DeleteKey("flags_other");
		PlayerPrefs.DeleteKey("cleared_event");
		PlayerPrefs.DeleteKey("phone_open_flags");
		
		
		FlagManager.newGame();//フラグ情報のみ初期化
		CharacterData.newGame();//フラグ情報のみ初期化
		
		string json = PlayerPrefs.GetString("hero_json",string.Empty);
		
		//ユーザーデータが存在する場合、ゲームステータスのみ初期化
		if(json.Length>0){
			HeroData.userData = JsonUtil.ToObject<HeroData.Data>(json);
			HeroData.newGame();
			saveStatus();
		}
	}


	//クエスト選択直前の世界情報（が入ってたクエストを保存
	//「戻る」時に必要
	public static QuestData.Row getPrevQuest() {
		// saveDungeonTemporary1st sets this key. When it is missing or empty, the result is null.
		string quest_id = PlayerPrefs.GetString("prev_quest_id",string.Empty);
		if(quest_id == string.Empty){
			return null;
		}
		return QuestData.getRowData(quest_id);
	}
	
	//新規ゲーム開始時に再生するイベント（主人公のセリフ）
	public static void saveStartingEvent(EventData.Row ev) {
		PlayerPrefs.SetString("starting_event_id",ev.event_id);
	}
	
	//新規ゲーム開始時に再生するイベント（主人公のセリフ）
	public static EventData.Row getStartingEvent() {
		//一回目だけ再生するためのものなので、今のゲームが初めてだった場合、今回再生するというもの以外は登録しない
		//参照時に…というのがよろしくないと思ったのでw
		
		if( FlagManager.GetOtherFlag(OtherFlagList.NewGameEventFinished) ){
			// Once NewGameEventFinished is set, the stored event is returned, or null if none was
			// stored or removeStartingEvent cleared it.
			string event_id = PlayerPrefs.GetString("starting_event_id",string.Empty);
			if(event_id == string.Empty){
				return null;
			}
			return EventData.getEventData(new MasterId(event_id));
		}else{
			// Setting the flag sends later calls to the other branch, so the first event in the
			// list is returned only this once.
			FlagManager.SetOtherFlag(OtherFlagList.NewGameEventFinished,true); //読み込んだらフラグを立てる
			
			return EventData.getEventList()[0];
		}
	}
	
	public static void removeStartingEvent() {
		// This writes an empty string instead of deleting the key, and getStartingEvent treats
		// that the same as a missing key.
		PlayerPrefs.SetString("starting_event_id", string.Empty);
	}
	
	///////////////////////////////////////////////////
	////依頼中断・フロア中断のデータの保存
	///////////////////////////////////////////////////
	//依頼ごとのデータ保存
	public static void saveDungeonTemporary1st(string quest_id){
		
		//フラグは普通に保存
		saveStatus();
		//クエスト選択時に保存
		PlayerPrefs.SetString("prev_quest_id",quest_id);
		
		// Both keys get the same id, but deleteDungeonTemporary removes only
		// dungeon_temporary_q_id, so prev_quest_id survives for getPrevQuest.
		PlayerPrefs.SetString("dungeon_temporary_q_id",quest_id);
		
		// saveStatus has already flushed once; this flush also writes the two quest keys.
		PlayerPrefs.Save();
	}
	
	
	
	//一時中断用はここに
	public static void saveDungeonTemporary( bool _is_random_dungeon ){
		
		//先生の情報・現在のフロアにいる情報（魔獣とか）はadventure_teacher_dataで保存
		TeacherData.AdventureTeacherData atdata = TeacherData.adventureTeacherData;
		string atjson = JsonUtil.ToJson(atdata);
		PlayerPrefs.SetString("teacher_data_json",atjson);
		
		//ダンジョン・現在のフロアに関する情報は保存
		string adventure_json = Seq_Adventure.SaveTemporary(_is_random_dungeon);
		// Normal and random dungeons use different keys, and gimmick state is saved only for
		// normal dungeons.
		if( !_is_random_dungeon )
		{
			PlayerPrefs.SetString("dungeon_json",adventure_json);
			
			//ギミックの保存　通常ダンジョン
			saveDungeonEvent();
		}
		else 
		{
			PlayerPrefs.SetString("dungeon_random_json",adventure_json);
		}
		
		//ついでに、階層転移時点で、主人公データを保存（魔術言語を「コンプリート」にしたとき用）
		
		string tower_hero_json = TowerData.SaveTemporary();
		// Saved on every call, so the key always holds the hero state from the latest save point.
		PlayerPrefs.SetString("tower_hero_json",tower_hero_json);
		
		//最後にフラグ情報とか色々をセーブしといて
		saveStatus();
	}
	
	///////
	//一時中断の再開用
	//CautionBoxで使用してるので、タイミングずらさないように(10/17)
	//////
	public static TeacherData.AdventureTeacherData loadDungeonTemporaryTeacher(){
		//先生データのみ
		string json = PlayerPrefs.GetString("teacher_data_json",string.Empty);
		// Returns null when nothing has been saved.
		if(json.Length > 0){
			return JsonUtil.ToObject<TeacherData.AdventureTeacherData>(json);
		}
		return null;
	}
	
	//ダンジョンや、その現在フロアの状況をロードする
	public static void loadDungeonTemporaryDungeon( bool _is_random_dungeon ){
		//ダンジョンデータのロード
		string json = string.Empty;
		if( !_is_random_dungeon )
		{
			json = PlayerPrefs.GetString("dungeon_json",string.Empty);
		}
		else 
		{
			json = PlayerPrefs.GetString("dungeon_random_json",string.Empty);
		}
		
		// With no saved data, the current dungeon state is left untouched.
		if(json.Length > 0){
			Seq_Adventure.LoadTemporary(json, _is_random_dungeon);
		}
	}
	
	
	//ギミックの発生状況をダンジョンごとに保存する
	public static void saveDungeonEvent() {
		
		//読み込み時には随時このデータで上書きしていく
		string json = AdventureEventManager.SaveDungeonEvent();
		
		// deleteDungeonTemporary does not remove this key; only deleteDungeonEvent and initStatus
		// remove it here.
		PlayerPrefs.SetString("dungeon_ex_json",json);
	}
	
	//ここでは、再開の時見ます……一時中断の依頼書画面で、再開押したとき
	public static void loadDungeonEvent() {
		string json = string.Empty;
		
		json = PlayerPrefs.GetString("dungeon_ex_json", string.Empty);
		
		if(json.Length > 0)
		{
			AdventureEventManager.LoadDungeonEvent(json);
		}
	}
	
	//ギミックの発生状況を削除
	public static void deleteDungeonEvent() {
		PlayerPrefs.DeleteKey("dungeon_ex_json");
	}
	
	//冒険中のダンジョンポイントからのロード
	//おおもとと違うのは、timetaskにTemporaryのチェックが入っていないこと
	public static void loadDungeonTemporaryTower(){
		
		///////
		//主人公データへの反映（ここに主に転移時点での主人公のデータがある　これがダンジョンへの入場直後のはず
		///////
		string json = PlayerPrefs.GetString("tower_hero_json",string.Empty);
		// With no saved tower data, nothing is loaded.
		if(json.Length>0){
			//ここでTowerDataにロードしつつ、Recoveryが走る
			TowerData.LoadTemporary(json);
		}
	}
	
	public static string checkUnderAdventure()
	{
		// An empty string means no suspended quest is recorded.
		return PlayerPrefs.GetString("dungeon_temporary_q_id", string.Empty );
	}
	
	/// <summary>
	/// 一時中断ダンジョン、通常データ
	/// </summary>
	public static bool checkDungeonTemporary() {
		// All four keys must exist, and a missing one gives false. HasKey is true even for a key
		// that holds an empty string.
		if (PlayerPrefs.HasKey("dungeon_temporary_q_id")
			&& PlayerPrefs.HasKey("dungeon_json") 
			&& PlayerPrefs.HasKey("tower_hero_json")
			&& PlayerPrefs.HasKey("teacher_data_json")) {
			return true;//データある
		}
		return false;//データ無し
	}
	
	
	/// <summary>
	/// 一時中断ダンジョン、ランダムデータ
	/// </summary>
	public static bool checkRandomDungeonTemporary() {
		// This is the same test as for normal dungeons, but with dungeon_random_json in place of
		// dungeon_json.
		if (PlayerPrefs.HasKey("dungeon_temporary_q_id")
			&& PlayerPrefs.HasKey("dungeon_random_json") 
			&& PlayerPrefs.HasKey("tower_hero_json")
			&& PlayerPrefs.HasKey("teacher_data_json")) {
			return true;//データある
		}
		return false;//データ無し
	}
	
	//！！！注意
	//シーケンスが完全に移動してから削除しに行かないと
	//シーケンス内にある一時セーブの処理が無駄かする
	//
	//一時中断用のダンジョンデータを削除するやつ
	//
	//クリア時か諦めた時（選んでしまった時）にしか消してはいけない 01/20
	public static void deleteDungeonTemporary() {
		// prev_quest_id and dungeon_ex_json are left in place, and there is no PlayerPrefs.Save
		// here, so the deletions reach storage at the next flush.
		PlayerPrefs.DeleteKey("dungeon_temporary_q_id");
		PlayerPrefs.DeleteKey("dungeon_json");
		PlayerPrefs.DeleteKey("dungeon_random_json");
		PlayerPrefs.DeleteKey("tower_hero_json");
		PlayerPrefs.DeleteKey("teacher_data_json");//主人公データ余計なものは削除、エラー回避
	}
	
	/* チュートリアルの進捗を保存 */
	public static void saveTutorial() {
		TutorialManager.Status status = TutorialManager.status;
		string json = JsonUtil.ToJson(status);
		PlayerPrefs.SetString("tutorial",json);
	}
	
	//チュートリアルの進捗を読み込み、無ければ初期データ
	public static void loadTutorial() {
		string json = PlayerPrefs.GetString("tutorial",string.Empty);
		// When no tutorial progress is stored, initial data is set instead of parsing an empty
		// string.
		if(json.Length>0){
			TutorialManager.status = JsonUtil.ToObject<TutorialManager.Status>(json);
		}else{
			TutorialManager.Instance.SetInitialData();
		}
	}
}
