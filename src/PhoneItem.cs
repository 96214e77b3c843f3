/*
 * Builds one row of a phone conversation. Set binds the click callback and shows only the left or
 * right bubble part for the command, passing the command on to that part.
 */
using UnityEngine;
using TalkScriptEnums;

public class PhoneItem : MonoBehaviour
{
	public PhoneItemParts left;
	public PhoneItemParts right;
	
	private UIButton self;
	
	void Awake()
	{
		self = GetComponent<UIButton>();
	}

	public void Set( TalkCommand cmd, EventDelegate.Callback touchCallback )
	{
		EventDelegate.Set( self.onClick, touchCallback );

		// Other command types leave both parts as they were.
		switch( cmd.type )
		{
		case TalkCommandType.Talk:
			left .gameObject.SetActive(true);
			right.gameObject.SetActive(false);
			left.Set(cmd);
			break;
		case TalkCommandType.Talk2:
		case TalkCommandType.If:
			left .gameObject.SetActive(false);
			right.gameObject.SetActive(true);
			right.Set(cmd);
			break;
		}
	}
}
