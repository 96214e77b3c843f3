/*
 * Fills one chat bubble from a talk command: the icon comes from the character's graphic id and
 * the text from Seq_Phone, then the background is sized to the text and the row is offset by half
 * its height.
 */
using UnityEngine;
using TalkScriptEnums;

public class PhoneItemMessage : PhoneItemParts
{
	public UISprite  icon;
	public UISprite  msgback;
	public UILabel   msg;
	
	private Transform tfMsg;
	private Transform tfBack;
	private Transform tfSelf;
	
	public bool is_right = false;

	void Awake()
	{
		tfBack = msgback.transform;
		tfMsg  = msg    .transform;
		tfSelf = transform; 
	}
	
	public override void Set( TalkCommand cmd )
	{
		icon.spriteName = string.Format("phone_icon{0:D2}_DZ", cmd.character.graphic_2d_id );
		Vector3 pos     = tfMsg.localPosition;
	
		Seq_Phone.SetPhoneMessage( msg, cmd );
	
		if( is_right )
		{
			// Right-aligns the text: a 416-wide message sits at x = -231, and a 216-wide one at
			// -31.
			tfMsg.localPosition = new Vector3( -231f + (416f - msg.width), pos.y, pos.z );
		}
		else
		{
			tfMsg.localPosition = pos;
		}
	
		// 吹き出しのサイズ調整
		pos = tfBack.localPosition;
		msgback.SetRect( 0, 0,
						 msg   .width  + 30,
						 msg   .height + 10 );
		tfBack.localPosition = pos;
		
		// やり取り間の高さ調整
		tfSelf.localPosition = new Vector3( 0,  (msgback.height + 42) / 2, 0 );
	
		if( cmd.type == TalkCommandType.Talk2 ) msg.text = "[000000]" + msg.text;
	}
}
