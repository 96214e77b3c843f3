/*
 * Loads and places the battle background for a quest. Init1st requests the asset bundle for the
 * quest's background id and yields until the loader's callback sets is_load_ab. Init then copies
 * the loaded object for that same id under the Offset child, unloads the bundle, and moves the
 * copy to the Battle3D layer. Init1st therefore has to complete first.
 */
using System.Collections;
using UnityEngine;

public class BattleFieldManager : PauseableObject {
	private bool is_load_ab = false;

	private void wait_ab_load( int id )
	{
		is_load_ab = true;
	}

	public IEnumerator Init1st( string _quest_id )
	{
		QuestData.Row quest_data = QuestData.getRowData( _quest_id );
		
		int tower_bg_id = quest_data.bg_id;

		is_load_ab = false;
		BattleFieldDataLoaderManager.Instance.LoadAb( tower_bg_id, wait_ab_load );
		while( !is_load_ab )
		{
			yield return null;
		}
	}

	public void Init( string _quest_id ){
		QuestData.Row quest_data = QuestData.getRowData( _quest_id );

		int tower_bg_id = quest_data.bg_id;

		GameObject go_pos = Util.Find( gameObject, "Offset" );

		GameObject original_object = BattleFieldDataLoaderManager.Instance.GetObject( tower_bg_id ) as GameObject;
		go_pos = ( null != original_object ) ? NGUITools.AddChild( go_pos, original_object ) : null;
		if( null != go_pos )
		{
			MeshRenderer[] r = go_pos.GetComponentsInChildren<MeshRenderer>();
			foreach( MeshRenderer mr in r )
			{
				// Each renderer's shader is replaced with whatever Shader.Find returns for the
				// same name. Reading mr.material gives each renderer its own material copy.
				string shader_name = mr.material.shader.name;
				Shader b = Shader.Find( shader_name );
				mr.material.shader = b;
			}

		}

		BattleFieldDataLoaderManager.Instance.UnloadAb( tower_bg_id );

		if( null != go_pos ){
			Util.ChangeLayersRecursively( go_pos.transform,"Battle3D" );
		}
	}

}
