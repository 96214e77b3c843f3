/*
 * Keeps the character master rows keyed by character_id, plus the list of unlocked phone calls in
 * the order they were unlocked. Event-end hooks add or remove call ids. The list is saved to and
 * loaded from PlayerPrefs as text, and can be backed up and restored as a plain id array.
 * getOpenPhoneList fills in each entry's character and event rows from the phone master only when
 * it is called.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * 
 * キャラクターデータクラス
 * キャラクターのマスターと、イベントで開放される伝話(電話)の相手
 * 
 */
public class CharacterData
{
	public class Row
	{
		public string character_id;
		public string character_name;
		public string graphic_2d;
		public int graphic_2d_id;
		public int graphic_3d_id;
		public int graphic_bustup_id;
	}

	/// <summary>
	/// 開放済みの伝話: 電話マスター(PhoneData)の id に、その相手キャラと伝話イベントを結んだもの
	/// </summary>
	public class PhoneData : global::PhoneData
	{
		public string id;
		public CharacterData.Row character;
		public EventData.Row phone;
		public bool newFlg;
	}

	private static Dictionary<string, Row> data_list;

	// 開放済みの伝話 (開放順)
	private static List<PhoneData> open_phones = new List<PhoneData>();

	public static void loadCSV( string csv )
	{
		data_list = new Dictionary<string, Row>();
		foreach( Row row in CSVUtil.ToObject<Row>( csv ) )
		{
			// A repeated character_id makes Add throw.
			data_list.Add( row.character_id, row );
		}
	}

	public static Row getRow( string character_id )
	{
		Row row = null;
		data_list.TryGetValue( character_id, out row );
		return row;
	}

	public static List<PhoneData> getOpenPhoneList()
	{
		foreach( PhoneData data in open_phones )
		{
			// Inside this class, PhoneData names the nested type, so getRowData is the static
			// lookup inherited from the global phone master.
			var phone_row = PhoneData.getRowData( data.id );
			data.character = getRow( phone_row.character );
			data.phone = EventData.getEventData( phone_row.phone );
		}
		// The links are refreshed on every call, and the live list is returned, so any change a
		// caller makes to it changes the stored state.
		return open_phones;
	}

	//--------	イベント終了時の伝話の開放/ロック
	public static void PhoneOpen( EventData.Row ev )
	{
		ev.open_phone.ForEach( id => Open( id, true ) );
	}

	public static void PhoneOpenEx( EventData.Row ev )
	{
		ev.open_phone_ex.ForEach( id => Open( id, true ) );
	}

	public static void PhoneCloseEx( EventData.Row ev )
	{
		foreach( string id in ev.close_phone_ex )
		{
			// Removes every entry with this id; ids that are not open are ignored.
			open_phones.RemoveAll( e => e.id == id );
		}
	}

	private static void Open( string id, bool is_new )
	{
		// An id that is already open is ignored, so it keeps both its position and its new mark.
		if( open_phones.Exists( e => e.id == id ) ) {
			return;
		}
		open_phones.Add( new PhoneData{ id = id, newFlg = is_new } );
		if( is_new ) {
			// Only calls opened as new raise the phone alert flag.
			FlagManager.SetOtherFlag( OtherFlagList.NewAlert_Phone, true );
		}
	}

	public static void newGame()
	{
		open_phones.Clear();
	}

	//--------	セーブ/ロード ("id_新着,id_新着,...")
	public static void PhoneSave()
	{
		// Example: ids p1 (new) and p2 (seen) are saved as p1_1,p2_0.
		List<string> buf = open_phones.ConvertAll( e => e.id + "_" + (e.newFlg ? 1 : 0) );
		PlayerPrefs.SetString( "phone_open_flags", string.Join( ",", buf.ToArray() ) );
	}

	public static void PhoneLoad()
	{
		open_phones.Clear();
		// When no value is saved, the string is empty and the list stays empty.
		foreach( string str in PlayerPrefs.GetString( "phone_open_flags", string.Empty ).Split( new char[]{ ',' }, System.StringSplitOptions.RemoveEmptyEntries ) )
		{
			// Splits at the last underscore, so ids may themselves contain underscores.
			int sep = str.LastIndexOf( '_' );
			open_phones.Add( new PhoneData{ id = str.Substring( 0, sep ), newFlg = str.Substring( sep + 1 ) == "1" } );
		}
	}

	//--------	サーバーへのバックアップ(電話帳)
	public static string[] backupPhoneIds()
	{
		return open_phones.ConvertAll( e => e.id ).ToArray();
	}

	public static void restorePhoneIds( string[] ids )
	{
		open_phones.Clear();
		foreach( string id in ids )
		{
			// Restored calls are not marked new and raise no alert; repeated ids collapse into one
			// entry.
			Open( id, false );
		}
	}
}
