/*
 * Runs room talk scripts that move, turn, animate and voice 3D character models, one script at a
 * time. Load registers a handler for each command type on the script reader; each handler acts and
 * then calls Next or Choice, often only once a wait condition holds, so commands run in sequence
 * over frames. Models are created on their first Init and kept in models by character id for later
 * commands and deletion. When a script ends, the current event is finished and the next event, if
 * any, runs with the same callback; otherwise the callback runs.
 */
using UnityEngine;
using TalkScriptEnums;
using System.Collections.Generic;

public class RoomTalk : MonoBehaviour
{
	public TalkWindow talkWindow;
	public GameObject blocker;
	public Dictionary<string, RoomTalkModel> models;
	
	private TalkScriptReader script;
	private System.Action finishCallback;

	public Transform phoneButton;
	public GameObject phoneAnim;
	public UIButton yesButton;
	public UIButton noButton;
	
	/// <summary>
	/// True from Load until the last End clears the reader.
	/// </summary>
	public bool NowReading {
		get { return script != null; }
	}
	
	private EventData.Row nowEvent;
	
	void Awake()
	{
		if( yesButton )
		{
			yesButton.gameObject.SetActive( false );
			noButton.gameObject.SetActive( false );
		}
		models = new Dictionary<string, RoomTalkModel>();
	}

	public void EventStart( System.Action finishCallback )
	{
		this.finishCallback = finishCallback;
		EventStart();
	}
	
	/**
	 * イベントのスタート
	 */
	private void EventStart()
	{
		// With no current event, the default room script plays. A phone event slides the phone
		// button in and shows its animation without loading any script.
		this.nowEvent = EventData.nowEvent;
		if (this.nowEvent == null){
			this.Load( TalkScriptManager.GetRoomScriptId(), this.finishCallback);
		}else{
			switch (this.nowEvent.form_id_seq){
			case EventData.FormId_Seq.Room:
				this.Load( this.nowEvent.event_id , this.finishCallback );
				break;
			case EventData.FormId_Seq.Phone:
				this.StartCoroutine(IEnums.MovePosition( this.phoneButton, Vector3.zero, 15));
				this.phoneAnim.SetActive(true);
				break;
			}
		}
	}

	public void PhoneButton()
	{
		SoundUtil.soundUtil.PlaySe( SoundUtil.SE.se021 );
		SequenceManager.Instance.CurSeq.ChangeSequence("Phone");

	}
	/**
	 * メモリエクエストイベントのスタート
	 */
	public void MemoryEventStart( string memoryQuestId, System.Action finishCallback )
	{
		this.finishCallback = finishCallback;
		MemoryEventStart( memoryQuestId );
	}
	
	private void MemoryEventStart( string memoryQuestId )
	{
		string ev_id = QuestData.GetMemoryQuestStartEvent( memoryQuestId );
		Debug.Log( " --------- Start MemoryEventStart(): ev_id=" + ev_id );
		this.Load( ev_id , this.finishCallback );
	}
	
	public void Load( string id, System.Action finishCallback)
	{
		this.finishCallback = finishCallback;
		script = TalkScriptManager.GetScriptReader( TalkScriptType.Room, id ); // イベントコマンドテーブルを読み込む

		// The blocker stays on while the script runs and is turned off at End.
		blocker.SetActive(true);
		
		script.SetDelegate( TalkCommandType.Init, (reader, cmd) =>
		{
			var model = GetModel( cmd );
			// 指定キャラが見つからない場合のみ設定を行う
			
			if( model == null )
			{
				model = ( Instantiate( Resources.Load( "Prefabs/Room/RoomTalkModel" )) as GameObject ).GetComponent<RoomTalkModel>();
				Transform tr = model.transform;
				tr.parent        = transform;
				tr.localPosition = Vector3   .zero;
				tr.localScale    = Vector3   .one;
				tr.localRotation = Quaternion.identity;	
				
				// Keyed by character id, so later commands and the Talk position lookup find it
				// here.
				models.Add( cmd.character.character_id, model );	
				model.Create( this, cmd );
				model.Init( cmd );
			}
			else
			{
				model.Init( cmd );
			}
			
			reader.Next();
		});
		
		script.SetDelegate( TalkCommandType.Move, (reader, cmd) =>
		{
			var model = GetModel( cmd );
			// Waits for the current animation's first cycle, then starts walking, and advances
			// only once every queued waypoint is reached.
			model.WaitAnimation( () => 
			{
				model.Move( cmd );
				model.WaitWalk( () => 
				{
					reader.Next();
				});
			});
		});
		
		script.SetDelegate( TalkCommandType.Turn, (reader, cmd) =>
		{
			var model = GetModel( cmd );
			model.Turn( cmd );
			reader.Next();
		});
		
		script.SetDelegate( TalkCommandType.Anim, (reader, cmd) =>
		{
			var model = GetModel( cmd );
			model.WaitAnimation( () => 
			{
				model.Anim( cmd );
				reader.Next();
			});
		});
		
		script.SetDelegate( TalkCommandType.Emot, (reader, cmd) =>
		{
			var model = GetModel( cmd );
			model.WaitEmoticon( () => 
			{
				model.Emoticon( cmd );
				reader.Next();
			});
		});
		
		script.SetDelegate( TalkCommandType.Talk, (reader, cmd) =>
		{
			// The speaker position is passed as a function, so the window reads the model's
			// position whenever it needs it.
			talkWindow.Disp( cmd.character.character_id, () => models[cmd.character.character_id].model.pos, "[000000]" + cmd.convertedText );
			StartCoroutine(IEnums.WaitFlag( () => talkWindow.IsActive && !talkWindow.IsMove && Input.GetMouseButtonDown(0),
			() =>
			{
				// A following Talk or If keeps the window open; any other command closes it before
				// advancing.
				if( reader.nextCommand.type == TalkCommandType.Talk || 
					reader.nextCommand.type == TalkCommandType.If )
				{
					reader.Next();
				}
				else
				{
					talkWindow.Close(() =>
					{
						reader.Next();
					});
				}
			}));
		});
		
		script.SetDelegate( TalkCommandType.If, ( reader, cmd ) =>
		{
			yesButton.gameObject.SetActive(true);
			noButton.gameObject.SetActive(true);
			
			// -1 means no answer yet; yes gives 0 and no gives 1, and an open window is closed
			// before the answer goes to the reader.
			int  choice  = -1;
			EventDelegate.Set(yesButton.onClick, () => { choice = 0; });
			EventDelegate.Set( noButton.onClick, () => { choice = 1; });
			
			StartCoroutine(IEnums.WaitFlag( () => choice != -1, 
			() => 
			{
				yesButton.gameObject.SetActive(false);
				noButton.gameObject.SetActive(false);
				if(!talkWindow.IsActive){
					reader.Choice( choice );
				}else{
					talkWindow.Close( () =>
					{
						reader.Choice( choice );
					});
				}
			}));
		});

		script.SetDelegate( TalkCommandType.If1st, ( reader, cmd ) =>
		{
			// Takes the true branch only on the first game round.
			if( SystemSaveDataManager.SystemData.game_round == 1 )
			{
				reader.Choice(true);
			}
			else
			{
				reader.Choice(false);
			}
		});

		script.SetDelegate( TalkCommandType.Delete, (reader, cmd) =>
		{
			// A Delete without a character removes every model.
			if( cmd.character == null )
			{
				foreach( var pair in models )
				{
					Destroy( pair.Value.gameObject );
				}
				models.Clear();
			}
			else
			{
				Destroy( models[cmd.character.character_id].gameObject );
				models.Remove( cmd.character.character_id );
			}
			
			reader.Next();
		});
		
		script.SetDelegate( TalkCommandType.End, (reader, cmd) =>
		{
			reader.Finish();
			// Routine scripts keep the blocker on and skip both event chaining and the callback.
			if( reader.ScriptType != TalkScriptType.Routine )
			{
				blocker.SetActive(false);
				{
					FlagManager.SetOtherFlag( OtherFlagList.QuestReturnRoom, false );
					FlagManager.SetOtherFlag( OtherFlagList.QuestClear, false );
				
					if ( this.nowEvent != null ){
						// A non-null result from EventFinish chains into EventStart with the same
						// callback; script is cleared only when no event follows.
						this.nowEvent = EventData.EventFinish( nowEvent );
					}
				
					if (this.nowEvent != null ){
						EventStart();
					}else{
						finishCallback.Invoke();
						script         = null;
					}
				
				}
			}
		});

		script.Next();
	}
	
	public RoomTalkModel GetModel( TalkCommand cmd )
	{
		// Returns null when no model with that id has been created.
		RoomTalkModel model = null;
		if( models.TryGetValue( cmd.character.character_id, out model ) )
		{
			return model;
		}
		return null;
	}
	
	public RoomTalkModel GetModel( string character_id )
	{
		RoomTalkModel model = null;
		if( models.TryGetValue( character_id, out model ) )
		{
			return model;
		}
		return null;
	}
}
