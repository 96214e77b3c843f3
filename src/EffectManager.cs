/*
 * Spawns effects from the effect_prefab array and tracks each one as a handle holding the id and
 * the controller's GameObject. StopEffect and StopAllEffect destroy tracked objects directly.
 * Update removes any entry whose controller has destroyed its prefab child, leaving zero children,
 * or whose object is already gone.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// エフェクト管理：プレハブからのエフェクト読み込みとか
/// </summary>
public class EffectManager : MonoBehaviour {
	/// <summary>
	/// The effect prefab.
	/// </summary>
	public GameObject[] effect_prefab;

	/// <summary>
	/// The playing effects handle リスト.再生しているエフェクトを管理するためのリスト
	/// </summary>
	private List<effect_data> playing_effects = new List<effect_data>();

    public struct effect_data
    {
        public int id;
        public GameObject obj;
    }

	static private EffectManager instance = null;
	static public EffectManager Instance {
		get {
			return instance;
		}
	}
	
	void Awake(){
		instance = this;

		playing_effects.Clear();
	}
	
	void Update () {
		// Walks backwards so that removing an entry does not shift the entries still to be
		// visited.
		for(int i = playing_effects.Count - 1; i >= 0; i--){
			if (null != playing_effects[i].obj) {
				if (0 == playing_effects[i].obj.transform.childCount) {
					Destroy(playing_effects[i].obj);
					playing_effects.Remove(playing_effects[i]);
				}
			} else {
				playing_effects.Remove(playing_effects[i]);
			}
		}
	}

	/// <summary>
	/// エフェクトを再生する
	/// </summary>
	/// <returns>再生したエフェクトのハンドル</returns>
	/// <param name="_id">Identifier.</param>
	/// <param name="_world_pos">World position.</param>
	/// <param name="_layer_name">Layer name. レイヤー指定</param>
	public effect_data PlayEffect(int _id, Vector3 _world_pos, string _layer_name = ""){
		// Parents the effect to the manager's own object with scale 1 and no offset, then
		// overwrites its world position after Init.
		effect_data ret = PlayEffect(_id, this.gameObject, 1.0f, Vector3.zero, Vector3.zero, _layer_name);

		ret.obj.transform.position = _world_pos;


		return ret;
	}
	
	public effect_data PlayEffect(int _id, GameObject _parent, float _scale, Vector3 _offset_pos, Vector3 _rot, string _layer_name = ""){

		int child_num = 0;
		Transform parent_obj = null;
		if(_parent != null){
            EffectController[] ec = _parent.GetComponentsInChildren<EffectController>();
			// Counts controllers anywhere below the parent, so a parent already holding two gives
			// the name Effect2; with no parent the name is Effect0 and the object sits at the
			// scene root.
			child_num = ec.Length;
            parent_obj = _parent.transform;
		}

		EffectController effect = new GameObject("Effect" + child_num.ToString("d")).AddComponent<EffectController>();
		effect.transform.parent = parent_obj;
		effect.transform.localScale = Vector3.one;
		effect.Init(effect_prefab[_id], _scale, _offset_pos, _rot, _layer_name);
		
		effect_data new_effect_data;
		new_effect_data.id = _id;
		new_effect_data.obj = effect.gameObject;

		playing_effects.Add(new_effect_data);
		
		return playing_effects[playing_effects.Count - 1];
	}
	
	public void StopEffect(effect_data _handle){
		// Struct equality compares both id and obj, and each effect gets a new GameObject, so a
		// handle matches only its own entry; an unknown or already stopped handle gives -1 and
		// nothing happens.
		int index = playing_effects.IndexOf(_handle);
		if(0 <= index){
			if (null != playing_effects[index].obj) {
				Destroy(playing_effects[index].obj);
			}
			playing_effects.Remove(playing_effects[index]);
		}
	}
	
	public void StopAllEffect(){
		for(int i = playing_effects.Count - 1; i >= 0; i--){
			if (null != playing_effects[i].obj) {
				Destroy(playing_effects[i].obj);
			}
			playing_effects.Remove(playing_effects[i]);
		}
	}
}
