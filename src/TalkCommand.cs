using UnityEngine;
using System.Collections.Generic;
using TalkScriptEnums;

/// <summary>
/// One command of a talk script, read from one line: "Type,character,fields..." (Talk/Talk2:
/// "Type,character,text"; Message/Message_OK: "Type,text").
/// </summary>
public class TalkCommand
{
	public TalkCommandType      type;
	public CharacterData.Row    character;
	public string               text;
	public string               position;
	public string               direction;
	public int                  speed;
	public ModelAnim            animType;
	public EmoticonType         emoType;
	public EmoticonPosition     emoPos;
	// If / If1st: the lines up to Else are branch 0 (yes), those from Else to EndIf branch 1 (no)
	public List<TalkCommand>[]  branches;

	public string characterName { get { return character.character_name; } }

	// "\\n" in the script breaks the line; {name} is the name the player entered
	public string convertedText { get { return text.Replace( "\\n", "\n" ).Replace( "{name}", HeroData.userData.name ); } }

	public TalkCommand( string line )
	{
		type = EnumConverter<TalkCommandType>.GetConverter[ line.Split( ',' )[0] ];
		bool message = type == TalkCommandType.Message || type == TalkCommandType.Message_OK;
		bool talk    = type == TalkCommandType.Talk    || type == TalkCommandType.Talk2;
		// a text runs to the end of the line, commas and all; fields left out are empty
		string[] f = line.Split( new char[]{ ',' }, message ? 2 : talk ? 3 : 6 );
		System.Array.Resize( ref f, 6 );
		for( int i = 0; i < f.Length; i++ ) f[i] = f[i] ?? string.Empty;

		if( message )
		{
			text = f[1];
			return;
		}
		if( f[1] != string.Empty ) character = CharacterData.getRow( f[1] );
		switch( type )
		{
		case TalkCommandType.Talk:
		case TalkCommandType.Talk2:
			text      = f[2];
			break;
		case TalkCommandType.Init:	// Init,character,position,direction,anim
			position  = f[2];
			direction = f[3];
			animType  = EnumConverter<ModelAnim>.GetConverter[ f[4], animType ];
			break;
		case TalkCommandType.Move:	// Move,character,position,speed,direction,anim
			position  = f[2];
			int.TryParse( f[3], out speed );
			direction = f[4];
			animType  = EnumConverter<ModelAnim>.GetConverter[ f[5], animType ];
			break;
		case TalkCommandType.Turn:	// Turn,character,direction
			direction = f[2];
			break;
		case TalkCommandType.Anim:	// Anim,character,anim
			animType  = EnumConverter<ModelAnim>.GetConverter[ f[2], animType ];
			break;
		case TalkCommandType.Emot:	// Emot,character,emoticon,position
			emoType   = EnumConverter<EmoticonType>.GetConverter[ f[2] ];
			emoPos    = EnumConverter<EmoticonPosition>.GetConverter[ f[3] ];
			break;
		}
	}
}
