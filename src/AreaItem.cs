/*
 * Shows one area entry in a list and slides it horizontally with coroutines. Set stores the area
 * row, writes its name, shows the clear or new tag or hides the tag, and builds the background
 * sprite name from the background master row found by bg_id. InitAnim slides the item left to the
 * parent origin, and RemoveAnim pushes it right.
 */
using UnityEngine;
using System.Collections;

public class AreaItem : MonoBehaviour
{
	/*=================================================================================================
	Public Member
	=================================================================================================*/
	/**
	 * エリアボタン
	 */
	public UIButton button;

	/**
	 * エリア名テキスト
	 */
	public UILabel areaName;

	/**
	 * フラグスプライト
	 */
	public UISprite flg;

	/**
	 * 背景画像スプライト
	 */
	public UISprite backGround;

	public AreaData.Row areaData;

	/**
	 * トランスフォーム
	 */
	public Transform tf;

	/*=================================================================================================
	Private Method
	=================================================================================================*/
	IEnumerator InitAnim()
	{
		// Moves a tenth of the starting x each frame. From x = 700 that is nine steps of 70, then
		// the final assignment snaps to zero, which also resets y and z.
		float rest  = tf.localPosition.x;
		float speed = rest / 10;

		while( rest > speed )
		{
			tf.localPosition += Vector3.left * speed;
			rest             -= speed;
			yield return null;
		}

		tf.localPosition  = Vector3.zero;
	}

	IEnumerator RemoveAnim()
	{
		// Nine frames of 70 each, 630 units in all, with no closing snap.
		float rest  = 700f;
		float speed = rest / 10;

		while( rest > speed )
		{
			tf.localPosition += Vector3.right * speed;
			rest             -= speed;
			yield return null;
		}
	}

	/*=================================================================================================
	Public Method
	=================================================================================================*/
	/**
	 * エリアアイテムを表示する
	 * @param data エリアデータ
	 */
	public void Set( AreaData.Row data )
	{
		this.areaData       = data;
		this.areaName.text  = data.area_name;

		if( FlagManager.Quest.IsClear( data ) )
		{
			this.flg.spriteName = "tag_crear_DZ";
		}
		else if( ! FlagManager.Quest.IsNew( data ) )
		{
			this.flg.gameObject.SetActive( false );
		}
		else
		{
			this.flg.spriteName = "tag_new_DZ";
		}

		this.backGround.spriteName = string.Format( "m{0:D2}_DZ", QuestData.getBgMasterRowData( data.bg_id ).data );
	}
}
