using UnityEngine;

/// <summary>
/// ダンジョン３D モデル :　NPC
/// </summary>
public class DungeonNPCController : DungeonCharacterBase
{
	/// <summary>
	/// The character identifier.
	/// </summary>
	private string character_id;

	/// <summary>
	/// フロア.
	/// </summary>
	private int floor = -1;

	/// <summary>
	/// Xルーム座標.
	/// </summary>
	private int room_x = -1;

	/// <summary>
	/// Yルーム座標.
	/// </summary>
	private int room_y = -1;

	/// <summary>
	/// Xポジション座標.
	/// </summary>
	private int pos_x = -1;

	/// <summary>
	///Yポジション座標.
	/// </summary>
	private int pos_y = -1;
	
	public string CharacterId {
		get { return character_id; }
	}

	/// <summary>
	/// フロアの値を取得する
	/// </summary>
	public int Floor { get { return floor; } }

	/// <summary>
	/// Xルーム座標.
	/// </summary>
	public int RoomX { get { return room_x; } }

	/// <summary>
	/// Yルーム座標.
	/// </summary>
	public int RoomY { get { return room_y; } }

	/// <summary>
	/// Xポジション座標.
	/// </summary>
	public int PosX { get { return pos_x; } }

	/// <summary>
	/// Yポジション座標.
	/// </summary>
	public int PosY { get { return pos_y; } }

	protected virtual void Start()
	{
		base.Start();
	}
	
	protected virtual void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// Stores the floor, room, panel and character id, then builds the model and places it on the
	/// grid; the fields hold -1 until this is called.
	/// </summary>
	public void Init(string _character_id, int _floor, int _room_x, int _room_y, int _pos_x, int _pos_y, int _dir)
	{
		character_id = _character_id;
		floor = _floor;
		room_x = _room_x;
		room_y = _room_y;
		pos_x = _pos_x;
		pos_y = _pos_y;


		// ビルボード用に体のオブジェクトを作成.
		GameObject go = gameObject;
		// Every NPC is built from model "H044" with no line drawing, whatever its character id.
		CreateModel(go, "H044", false);
		
		// キャラクターのポジション設定.
		SetModelPosition(_room_x, _room_y, _pos_x, _pos_y, _dir);
	}
}
