using UnityEngine;
using System.Collections.Generic;
using TalkScriptEnums;

/// <summary>
/// Steps through one script: each Next takes the following command and calls the delegate set for
/// its type; the delegate goes on with Next, Choice or Finish when it is done. A type with no
/// delegate is passed over.
/// </summary>
public class TalkScriptReader
{
	public delegate void CommandDelegate( TalkScriptReader reader, TalkCommand cmd );

	public TalkScriptType ScriptType { get; private set; }
	public TalkCommand    nowCommand { get; private set; }

	/// <summary>
	/// The command Next will take, looking past the end of a branch; null after the last one.
	/// </summary>
	public TalkCommand nextCommand
	{
		get
		{
			foreach( var block in blocks )
			{
				if( block.index < block.commands.Count ) return block.commands[ block.index ];
			}
			return null;
		}
	}

	private class Block
	{
		public List<TalkCommand> commands;
		public int               index;
	}

	private Stack<Block> blocks = new Stack<Block>();
	private Dictionary<TalkCommandType, CommandDelegate> delegates = new Dictionary<TalkCommandType, CommandDelegate>();
	private CharacterData.Row talk2Chara;
	private bool finished;

	public TalkScriptReader( TalkScriptType type, List<string> lines )
	{
		ScriptType = type;
		int i = 0;
		string end;
		Push( Parse( lines, ref i, out end ) );
	}

	// Reads commands up to an Else or EndIf line (returned in end) or the end of the script.
	private List<TalkCommand> Parse( List<string> lines, ref int i, out string end )
	{
		var list = new List<TalkCommand>();
		end = null;
		while( i < lines.Count )
		{
			string line = lines[ i++ ];
			if( line == "Else" || line == "EndIf" )
			{
				end = line;
				break;
			}
			var cmd = new TalkCommand( line );
			if( cmd.type == TalkCommandType.Talk2 && talk2Chara == null ) talk2Chara = cmd.character;
			if( cmd.type == TalkCommandType.If || cmd.type == TalkCommandType.If1st )
			{
				cmd.branches    = new List<TalkCommand>[2];
				cmd.branches[0] = Parse( lines, ref i, out end );
				cmd.branches[1] = end == "Else" ? Parse( lines, ref i, out end ) : new List<TalkCommand>();
			}
			list.Add( cmd );
		}
		return list;
	}

	private void Push( List<TalkCommand> commands )
	{
		var block = new Block();
		block.commands = commands;
		blocks.Push( block );
	}

	public void SetDelegate( TalkCommandType type, CommandDelegate func )
	{
		delegates[ type ] = func;
	}

	public void Next()
	{
		if( finished ) return;
		while( blocks.Peek().index >= blocks.Peek().commands.Count ) blocks.Pop();
		nowCommand = blocks.Peek().commands[ blocks.Peek().index++ ];
		Recursion();
	}

	/// <summary>
	/// Runs the current command's delegate again.
	/// </summary>
	public void Recursion()
	{
		CommandDelegate func;
		if( delegates.TryGetValue( nowCommand.type, out func ) )
		{
			func( this, nowCommand );
		}
		else
		{
			Next();
		}
	}

	/// <summary>
	/// Goes on into a branch of the current If: 0 (true) is yes, 1 (false) no.
	/// </summary>
	public void Choice( int choice )
	{
		if( finished ) return;
		Push( nowCommand.branches[ choice ] );
		Next();
	}

	public void Choice( bool choice )
	{
		Choice( choice ? 0 : 1 );
	}

	public void Finish()
	{
		finished = true;
	}

	/// <summary>
	/// The speaker of the script's first Talk2 line, or null.
	/// </summary>
	public CharacterData.Row GetTalk2Chara()
	{
		return talk2Chara;
	}
}
