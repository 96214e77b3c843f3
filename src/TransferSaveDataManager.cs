using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// セーブデータ管理クラス
/// </summary>
public class TransferSaveDataManager : MonoBehaviour
{
	/// <summary>
	/// ネットワークゲート開始
	/// 引き継ぎ状態のセーブ
	/// </summary>
	public static void SaveNowTransfer() {
		// The value does not matter; IsNowTransfer checks only that the key exists. Save writes it
		// at once so an interrupted transfer can be detected on the next launch.
		PlayerPrefs.SetInt( "now_transfer", 1 );
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// 引き継ぎ完了
	/// 引き継ぎ状態のデリート
	/// </summary>
	public static void DeleteNowTransfer() {
		// This does not call PlayerPrefs.Save, so the deletion reaches disk only with a later
		// save.
		PlayerPrefs.DeleteKey( "now_transfer" );
	}
	
	/// <summary>
	/// セーブデータの引き継ぎ中かを判断
	/// </summary>
	public static bool IsNowTransfer()
	{
		if( PlayerPrefs.HasKey( "now_transfer" ) )
		{
			return true;
		} 
		
		return false;
	}
}
