/*
 * Spawns NPC objects from one prefab under a root object, initialises each one's
 * DungeonNPCController, and keeps them in a list searched by character id. The destroy methods set
 * list slots to null instead of removing them. That keeps the index returned by CreateNPC valid
 * for DestroyNPCFromIndex, and every scan skips the null slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonNPCManager : MonoBehaviour {
	
	public GameObject go_npc_root;
	public GameObject prefab_npc;
	/// <summary>
	/// Slots are never removed, only nulled, so the list only grows and an index keeps naming the
	/// same NPC.
	/// </summary>
	private List<GameObject> npc_list = new List<GameObject>();
	
	/// <summary>
	/// Returns the new NPC's list index, or -1 if the child could not be created or the prefab has
	/// no DungeonNPCController, in which case nothing is added to the list.
	/// </summary>
	public int CreateNPC(string _chara_id, int _floor, int _room_x, int _room_y, int _grid_x, int _grid_y, int _dir ) {
		int ret = -1;
	
		GameObject go = NGUITools.AddChild( go_npc_root, prefab_npc );
		
		if( null != go )
		{
			DungeonNPCController ctrl = go.GetComponent<DungeonNPCController>();
			if( null != ctrl )
			{
				ctrl.Init( _chara_id, _floor, _room_x, _room_y, _grid_x, _grid_y, _dir );
				
				npc_list.Add( go );
				
				// The new entry is appended last, so after two earlier creations this returns 2.
				ret = npc_list.Count-1;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Linear scan that returns the first matching NPC object, or null if no live entry has this
	/// id.
	/// </summary>
	public GameObject GetNPCObject( string _chara_id )
	{
		GameObject ret = null;
		
		if( null != npc_list )
		{
			for( int i = 0; i < npc_list.Count; i++ )
			{
				GameObject go = npc_list[ i ];
				if( null != go )
				{
					DungeonNPCController ctrl = go.GetComponent<DungeonNPCController>();
					if( _chara_id == ctrl.CharacterId )
					{
						ret = go;
						break;
					}
				}
			}
		}
		
		return ret;
	}
	
	public DungeonNPCController GetNPCController( string _chara_id )
	{
		DungeonNPCController ret = null;
		
		if( null != npc_list )
		{
			for( int i = 0; i < npc_list.Count; i++ )
			{
				GameObject go = npc_list[ i ];
				if( null != go )
				{
					DungeonNPCController ctrl = go.GetComponent<DungeonNPCController>();
					if( _chara_id == ctrl.CharacterId )
					{
						ret = ctrl;
						break;
					}
				}
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns the controller of the first non-null slot, so after slot 0 is destroyed the NPC at
	/// slot 1 becomes current.
	/// </summary>
	public DungeonNPCController GetCurrentNPCController()
	{
		if( null != npc_list )
		{
			for( int i = 0; i < npc_list.Count; i++ )
			{
				GameObject go = npc_list[ i ];
				if( null != go )
				{
					DungeonNPCController ctrl = go.GetComponent<DungeonNPCController>();
					return ctrl;
				}
			}
		}
		
		return null;
	}
	
	public ModelManager GetModelManager( string _chara_id )
	{
		ModelManager ret = null;
		
		GameObject go = GetNPCObject( _chara_id );
		if( null != go )
		{
			DungeonNPCController ctrl = go.GetComponent<DungeonNPCController>();
			if( null != ctrl )
			{
				ret = ctrl.ModelMan;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Destroys only the first NPC with this id and nulls its slot, leaving any later duplicates in
	/// place.
	/// </summary>
	public void DestroyNPC( string _chara_id )
	{
		if( null != npc_list )
		{
			for( int i = 0; i < npc_list.Count; i++ )
			{
				GameObject go = npc_list[ i ];
				
				if( null != go )
				{
					DungeonNPCController ctrl = go.GetComponent<DungeonNPCController>();
					if( _chara_id == ctrl.CharacterId )
					{
						Destroy( npc_list[ i ] );
						npc_list[ i ] = null;
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// An index outside 0 to Count-1 or an already cleared slot does nothing.
	/// </summary>
	public void DestroyNPCFromIndex( int _index )
	{
		if( null != npc_list )
		{
			if( 0 <= _index && _index < npc_list.Count )
			{
				if( null != npc_list[ _index ] )
				{
					Destroy( npc_list[ _index ] );
					npc_list[ _index ] = null;
				}
			}
		}
	}
	
	public void DestroyNPCAll()
	{
		if( null != npc_list )
		{
			for( int i = 0; i < npc_list.Count; i++ )
			{
				if( null != npc_list[ i ] )
				{
					Destroy( npc_list[ i ] );
					npc_list[ i ] = null;
				}
			}
		}
	}
}
