/*
 * Tests check that a reader built from script lines hands each command to the delegate set for its
 * type, and each delegate moves the script on with Next or ends it with Finish.
 */
using System.Collections.Generic;
using TalkScriptEnums;
using Xunit;

public class TalkScriptTests
{
	static TalkScriptReader Read(params string[] lines)
	{
		return new TalkScriptReader(TalkScriptType.Dungeon, new List<string>(lines));
	}

	[Fact]
	public void ReaderCallsTheDelegatesInOrder()
	{
		var seen = new List<string>();
		// The expected text shows that only the first comma splits the name from its text, so
		// "one, with a comma" stays whole.
		var reader = Read("Message,one, with a comma", "Message_OK,two", "Message,three", "End");
		reader.SetDelegate(TalkCommandType.Message, (r, cmd) => { seen.Add(cmd.text); r.Next(); });
		reader.SetDelegate(TalkCommandType.Message_OK, (r, cmd) => { seen.Add("ok " + cmd.text); r.Next(); });
		reader.SetDelegate(TalkCommandType.End, (r, cmd) => { seen.Add("end"); r.Finish(); });
		reader.Next();
		Assert.Equal(new[] { "one, with a comma", "ok two", "three", "end" }, seen);
	}

	[Fact]
	public void ChoiceTakesItsBranch()
	{
		var seen = new List<string>();
		var reader = Read("Message,ask", "If", "Message,yes", "Else", "Message,no", "EndIf", "Message,after", "End");
		reader.SetDelegate(TalkCommandType.Message, (r, cmd) => { seen.Add(cmd.text + ">" + r.nextCommand.type); r.Next(); });
		// Choice(1) picks the Else branch: "yes" is skipped, and after "no" the next command is
		// "after".
		reader.SetDelegate(TalkCommandType.If, (r, cmd) => r.Choice(1));
		reader.SetDelegate(TalkCommandType.End, (r, cmd) => r.Finish());
		reader.Next();
		Assert.Equal(new[] { "ask>If", "no>Message", "after>End" }, seen);
	}
}
