namespace TalkScriptEnums
{
	/// <summary>
	/// The script files: each type is read from its own text file in the master data.
	/// </summary>
	public enum TalkScriptType
	{
		Room,
		Routine,
		Dungeon,
		Result,
		Phone,
	}

	/// <summary>
	/// One line of a talk script; the reader calls the delegate set for the command's type.
	/// </summary>
	public enum TalkCommandType
	{
		Init,
		Move,
		Turn,
		Anim,
		Emot,
		Talk,
		Talk2,
		Message,
		Message_OK,
		If,
		If1st,
		Delete,
		End,
	}
}
