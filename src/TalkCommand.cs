using UnityEngine;
using System.Collections.Generic;
using TalkScriptEnums;

/// <summary>
/// One command of a talk script, read from one line: "Type,character,fields...". Talk/Talk2 are
/// "Type,character,text", Message/Message_OK "Type,text"; the text runs to the end of the line.
/// </summary>
public class TalkCommand
{
	public TalkCommandType      type;
	public CharacterData.Row    character;
	public string               text      = string.Empty;
	public string               position  = string.Empty;
	public string               direction = string.Empty;
	public int                  speed;
	public ModelAnim            animType;
	public EmoticonType         emoType;
	public EmoticonPosition     emoPos;
	// If / If1st: the lines up to Else are branch 0 (yes), those from Else to EndIf branch 1 (no)
	public List<TalkCommand>[]  branches;

	public string characterName { get { return character.character_name; } }

	// "\n" in the script breaks the line; {name} is the hero's name
	public string convertedText { get { return text.Replace( "\\n", "\n" ).Replace( "{name}", HeroData.userData.name ); } }

	public TalkCommand( string line )
	{
		string[] f = line.Split( new char[]{ ',' }, 2 );
		type = EnumConverter<TalkCommandType>.GetConverter[ f[0] ];
		if( type == TalkCommandType.Message || type == TalkCommandType.Message_OK )
		{
			text = f[1];
			return;
		}
		// the text of Talk/Talk2 may hold commas, so it takes the rest of the line
		f = line.Split( new char[]{ ',' }, ( type == TalkCommandType.Talk || type == TalkCommandType.Talk2 ) ? 3 : 7 );
		if( f.Length > 1 && f[1] != string.Empty ) character = CharacterData.getRow( f[1] );
		switch( type )
		{
		case TalkCommandType.Init:	// Init,character,position,direction,anim
			position  = f[2];
			direction = f[3];
			animType  = EnumConverter<ModelAnim>.GetConverter[ f[4] ];
			break;
		case TalkCommandType.Move:	// Move,character,position,speed,direction,anim (speed 0 and direction "" default in RoomTalkModel)
			position  = f[2];
			int.TryParse( f[3], out speed );
			direction = f[4];
			animType  = EnumConverter<ModelAnim>.GetConverter[ f[5] ];
			break;
		case TalkCommandType.Turn:	// Turn,character,direction
			direction = f[2];
			break;
		case TalkCommandType.Anim:	// Anim,character,anim
			animType  = EnumConverter<ModelAnim>.GetConverter[ f[2] ];
			break;
		case TalkCommandType.Emot:	// Emot,character,type,position
			emoType   = EnumConverter<EmoticonType>.GetConverter[ f[2] ];
			emoPos    = EnumConverter<EmoticonPosition>.GetConverter[ f[3] ];
			break;
		case TalkCommandType.Talk:
		case TalkCommandType.Talk2:
			text      = f[2];
			break;
		}
	}
}
