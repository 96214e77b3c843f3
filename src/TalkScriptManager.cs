using UnityEngine;
using System.Collections.Generic;
using TalkScriptEnums;

/// <summary>
/// Hands out readers for the talk scripts. The scripts of a type are one text file of the master
/// data asset bundle (talk_room, talk_dungeon, talk_result, talk_phone), read on first use and kept
/// until ResetLoadedFiles. In a file "#id" starts a script and every other line is one command;
/// blank lines and lines starting with "//" are skipped.
/// </summary>
public class TalkScriptManager
{
	private static Dictionary<TalkScriptType, Dictionary<string, List<string>>> loadedFiles = new Dictionary<TalkScriptType, Dictionary<string, List<string>>>();

	public static void ResetLoadedFiles()
	{
		loadedFiles.Clear();
	}

	private static Dictionary<string, List<string>> GetFile( TalkScriptType type )
	{
		Dictionary<string, List<string>> scripts;
		if( !loadedFiles.TryGetValue( type, out scripts ) )
		{
			scripts = new Dictionary<string, List<string>>();
			TextAsset asset = MasterDataLoader.Instance.GetObject( "talk_" + type.ToString().ToLower() ) as TextAsset;
			List<string> lines = null;
			foreach( string raw in asset.text.Split( '\n' ) )
			{
				string line = raw.Trim();
				if( line == string.Empty || line.StartsWith( "//" ) ) continue;
				if( line[0] == '#' )
				{
					lines = new List<string>();
					scripts.Add( line.Substring( 1 ), lines );
				}
				else
				{
					lines.Add( line );
				}
			}
			loadedFiles.Add( type, scripts );
		}
		return scripts;
	}

	public static bool IsContainsId( TalkScriptType type, string id )
	{
		return GetFile( type ).ContainsKey( id );
	}

	public static TalkScriptReader GetScriptReader( TalkScriptType type, string id )
	{
		return new TalkScriptReader( type, GetFile( type )[ id ] );
	}

	/// <summary>
	/// The room's own talk, played when no event is waiting.
	/// </summary>
	public static string GetRoomScriptId()
	{
		return "R00000";
	}

	public static string GetKoARoomScriptId()
	{
		return "K00000";
	}
}
