/*
 * Plays a short result-screen talk script into labels. Each handler writes its command to the
 * character sprite, name, speech or message label and advances the reader. The End handler
 * finishes the reader before calling finishFunc.
 */
using UnityEngine;
using TalkScriptEnums;

public class QuestResultComment : QuestResultParts
{
	public UILabel   talk;
	public UILabel   message;
	public UISprite  character;
	public UILabel   characterName;

	public override Pop_QuestResult.Status status
	{
		get { return Pop_QuestResult.Status.Comment; }
	}
	
	/// <summary>
	/// Every handler must be registered before the closing Next call starts reading.
	/// </summary>
	public void ResultScript( TalkScriptReader script, System.Action finishFunc )
	{
		script.SetDelegate( TalkCommandType.Init, (reader, cmd) =>
		{
			this.character.spriteName    = cmd.character.graphic_2d;
			
			// 主人公のみユーザー名を表示
			if(cmd.character.character_id == "H001"){
				this.characterName.text  = HeroData.userData.name;
			}else{
				this.characterName.text  = cmd.character.character_name;
			}
			
			reader.Next();
		});
		
		script.SetDelegate( TalkCommandType.Talk, (reader, cmd) =>
		{
			// Speech text gets a black color tag in front; message text does not.
			this.talk.text               = "[000000]" + cmd.convertedText;
			reader.Next();
		});
		
		script.SetDelegate( TalkCommandType.Message, (reader, cmd) =>
		{
			this.message.text            = cmd.convertedText;
			reader.Next();
		});
		
		script.SetDelegate( TalkCommandType.End, (reader, cmd) =>
		{
			reader.Finish();
			finishFunc();
		});
		
		script.Next();
	}

	public override void Init()
	{
		base.Init();
	}
}
