/*
 * Drives one character model in a room talk: waypoint walking, facing, animations and emoticons,
 * advanced each frame by Update. Move queues waypoints that UpdateMove walks toward while
 * interpolating scale and the lean value _x. Turn sets a fixed heading or a point or model to
 * face, and UpdateDir eases the rotation toward moveDir. The Wait methods let RoomTalk hold its
 * next command until a walk, animation or emoticon settles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoomTalkModel : MonoBehaviour
{
	public ModelManager model { get; private set; }
	
	// デフォルトが前向きでない場合は適宜変更
	private Quaternion moveDir { get
	{
		// The squared term is multiplied by zero, so x is (2.5 - _x) * 20 clamped to ±20. For
		// example, _x = 2 gives 10, and _x = 4 gives -30, which is clamped to -20.
		float x = ( (2.5f - this._x) * Mathf.Abs(2.5f - this._x) * 0f + (2.5f - this._x) * 20f );
		x = Mathf.Clamp( x, -20, 20 );
		
		// A live target recomputes the heading toward it and drops the lean when the target is a
		// model; a destroyed model target is cleared.
		if( _targetDir != null )
		{
			if( _targetDir.exist )
			{
				Vector3 dis = _targetDir.pos - model.pos;
				_moveDir = Mathf.Atan2( dis.x, dis.z ) * Mathf.Rad2Deg;
				if( _targetDir.isModel )
				{
					x = 0;
				}
			}
			else
			{
				_targetDir = null;
			}
		}
		
		// While walking, the lean is left out.
		if( moveRoot.Count > 0 )
		{
			return Quaternion.AngleAxis( _moveDir, Vector3.up );
		}
		else
		{
			return Quaternion.AngleAxis( _moveDir + x, Vector3.up );
		}
	}}

	private RoomTalk               parent;
	
	private RoomPosition           nowPosition;
	private Queue<RoomPosition> moveRoot = new Queue<RoomPosition>();
	private float               moveSpeed;

	private float _moveDir;
	private float _x;
	
	
	private TargetPosition _targetDir;
	

	public bool IsMoving { get { return moveRoot.Count != 0 || model.IsPlayingFirstCycleAnimNow || model.IsPlayingFirstCycleEmoticonNow; } }
	
	private bool initTurn    = false;
	private bool reserveTurn = false;
	public void WaitAnimation( System.Action action, TalkCommand cmd = null )
	{
		if( cmd != null && model.nowAnimType == cmd.animType )
		{
			action();
		}
		else
		{
			StartCoroutine(IEnums.WaitFlag( () => !model.IsPlayingFirstCycleAnimNow, action ));
		}
	}
	
	public void WaitEmoticon( System.Action action, TalkCommand cmd = null )
	{
		if( cmd != null && model.nowEmoticonType == cmd.emoType && model.nowEmoticonPos == cmd.emoPos )
		{
			action();
		}
		else
		{
			StartCoroutine(IEnums.WaitFlag( () => !model.IsPlayingFirstCycleEmoticonNow, action ));
		}
	}
	
	public void WaitWalk( System.Action action, TalkCommand cmd = null )
	{
		StartCoroutine(IEnums.WaitFlag( () => moveRoot.Count == 0, action ));
	}
	
	public void Create( RoomTalk parent, TalkCommand cmd )
	{
		this.parent       =  parent;
		this.name         =  cmd.characterName;
		this.model        =  ModelManager.Generate( cmd.character.character_id, transform );
		this.model.slope  =  Quaternion.AngleAxis( -5.0f, Vector3.right );
		this.model.rot    =  Quaternion.AngleAxis( 90.0f, Vector3.up );
		this.model.StopAnim();
		this._moveDir     =  90.0f; // デフォルトが前向きでない場合は適宜変更
	}
	
	public void Init( TalkCommand cmd )
	{
		RoomPosition position = MasterConverter.StrToRoomPosition( cmd.position );
		model.pos  = position.position;
		model.scale= position.scale;
		_x         = position.x;
		name       = cmd.characterName;
		nowPosition= position;
		Anim ( cmd );
		Turn ( cmd, true );
	}
	
	public void Move( TalkCommand cmd )
	{
		moveRoot.Enqueue( MasterConverter.StrToRoomPosition( cmd.position ) );
		// A zero speed becomes 100, which gives a moveSpeed of 3 units per frame; an empty
		// direction makes the model face its destination.
		if( cmd.speed == 0 ) cmd.speed = 100;
		moveSpeed = cmd.speed * 0.03f;
		if( cmd.direction == string.Empty ) cmd.direction = cmd.position;
		Anim ( cmd );
		Turn ( cmd );
	}
	
	public void Turn( TalkCommand cmd, bool isInit = false )
	{
		reserveTurn  =  false;
		initTurn    |=  isInit;
		_targetDir   =  null;
		
		// A single digit is a ten-key heading. A talk position becomes a point one unit beyond it,
		// along the line from the model. Anything else is taken as a character id.
		if( cmd.direction.Length == 1 && char.IsDigit( cmd.direction[0] ) )
		{
			_moveDir = MasterConverter.TenKeyToDirection( cmd.direction[0] );
		}
		else if( MasterConverter.IsTalkPosition( cmd.direction ) )
		{
			Vector3 pos = MasterConverter.StrToRoomPosition( cmd.direction ).position;
			pos        += ( pos - model.pos ).normalized;
			_targetDir  = new TargetPosition( pos );
		}
		else
		{
			reserveTurn = true;
			// Waits until that character's model exists; a later Turn clears reserveTurn, which
			// cancels this wait.
			StartCoroutine(IEnums.WaitFlag( () => !reserveTurn || parent.models.ContainsKey(cmd.direction),
			() => 
			{
				if( !reserveTurn ) return;
				_targetDir = new TargetPosition( parent.models[ cmd.direction ].model );
				if( initTurn )
				{
					model.rot = moveDir;
					initTurn  = false;
				}
			}));
			return;
		}
		
		if( initTurn )
		{
			model.rot = moveDir;
		    initTurn  = false; 
		}
	}
	
	public void Anim( TalkCommand cmd )
	{
		model.StartAnim( cmd.animType );
		if( cmd.animType == ModelAnim.EventTurn )
		{
			// After the turn animation's first cycle, the heading flips by 180 degrees and is
			// applied at once.
			StartCoroutine(IEnums.WaitFlag( () => !model.IsPlayingFirstCycleAnimNow, 
			() =>
			{
				model.StartAnim( (ModelAnim)99999 );
				_targetDir = null;
				_moveDir = 180 + _moveDir;
				model.rot = Quaternion.AngleAxis( _moveDir, Vector3.up );
			}));
		}
	}
	
	public void Anim( ModelAnim anim )
	{
		model.StartAnim( anim );
	}
	
	public void Emoticon( TalkCommand cmd )
	{
		model.StartEmoticon( cmd.emoType, cmd.emoPos, false );
	}
	
	void Update()
	{
		UpdateMove();
		UpdateDir();
	}
	
	private void UpdateMove()
	{
		if( moveRoot.Count == 0 )
		{
			return;
		}
		
		RoomPosition next   = moveRoot.Peek();
		Vector3      target = next.position;
		Vector3      move   = ( target - model.pos );
		
		// Within one step of the waypoint, the waypoint is dequeued. If more are queued, the next
		// segment is walked in this same frame; on the last one, moveSpeed shrinks to the
		// remaining distance so the model lands exactly on it.
		if( move.sqrMagnitude < moveSpeed * moveSpeed )
		{
			moveRoot.Dequeue();
			nowPosition = next;
			
			if( moveRoot.Count != 0 )
			{
				UpdateMove();
				return ;
			}
			else
			{
				moveSpeed = move.magnitude;
			}
		}
		
		model.pos += move.normalized * moveSpeed;
		
		if( moveRoot.Count != 0 )
		{
			Vector3 now      = nowPosition.position;
			// The ratio uses squared lengths, so halfway along a segment gives 0.25.
			float   distance = ( model.pos - now ).sqrMagnitude / (  target - now ).sqrMagnitude;
			// 座標補完付き
			model.scale = this.nowPosition.scale + ( next.scale - this.nowPosition.scale ) * distance;
			_x          = this.nowPosition.x     + ( next.x     - this.nowPosition.x     ) * distance;
		}
		else
		{
			model.scale = next.scale;
			_x          = this.nowPosition.x;
		}
	}
	
	private void UpdateDir()
	{
		if( model.rot == moveDir )
		{
			return ;
		}
		
		// Covers 20% of the remaining angle each frame.
		model.rot = Quaternion.Lerp( model.rot, moveDir, 0.2f );
	}
	
	/// <summary>
	/// A point or a model to face. A model target reports its live position and stops existing once
	/// the model is destroyed.
	/// </summary>
	public class TargetPosition
	{
		public TargetPosition( Vector3 pos )
		{
			this._pos = pos;
		}
		
		public TargetPosition( ModelManager model )
		{
			this._model = model;
			this._obj   = true;
		}
		
		public bool exist
		{
			get
			{
				return !_obj || _model;
			}
		}
		
		public Vector3 pos
		{
			get
			{
				return _model ? _model.pos : this._pos;
			}
		}
		
		public bool isModel
		{
			get
			{
				return _model;
			}
		}
		
		private ModelManager _model;
		private bool         _obj;
		private Vector3      _pos;
	}
}
