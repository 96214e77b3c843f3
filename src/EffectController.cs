/*
 * Runs one spawned effect. Init instantiates a prefab as this object's child and collects its
 * particle systems, and pause and resume are passed on to those systems. Once every system has
 * stopped, Update calls Stop, which clears the particles and destroys only the child, leaving this
 * object empty so EffectManager can remove it.
 */
using UnityEngine;

/// <summary>
/// エフェクトの制御
/// </summary>
public class EffectController : PauseableObject {
	private GameObject effect;
	private ParticleSystem[] particles;

	void Update() {
		if(particles != null){
			// Starts true, so an empty array, or one holding only destroyed systems, counts as
			// finished.
			bool isAllStop = true;
			for( int i = 0; i < particles.Length; i++ ){
				if(particles[i] != null){
					if(particles[i].isStopped == false){
						isAllStop = false;
					}
				}
			}


			if(isAllStop){
				// particleが全て止まっている場合は消去する
				Stop();
			}

		}
	}


	override protected void OnPause() {
		base.OnPause();

		if(particles != null){
			for(int i = 0; i < particles.Length; i++ ){
				if(particles[i] != null){
					// 停止してないエフェクトは停止する
					if(particles[i].isStopped == false){
						particles[i].Pause();
					}
				}
			}
		}
	}

	override protected void OnResume() {
		base.OnResume();

		if(particles != null){
			for(int i = 0; i < particles.Length; i++ ){
				if(particles[i] != null){
					// 停止していたエフェクトの動作を再開する
					if(particles[i].isStopped == false){
						// Only systems that were not stopped are played again, so ones that had
						// already finished before the pause stay finished.
						particles[i].Play();
					}
				}
			}
		}
	}

	/// <summary>
	/// エフェクトをセットアップします
	/// </summary>
	/// <param name="_eff_prefab">エフェクトプレハブ</param>
	/// <param name="_scale">エフェクトのスケール</param>
	/// <param name="_offset_pos">原点からのオフセット位置</param>
	/// <param name="_rot">回転</param>
	/// <param name="_layer_name">使用するレイヤー名</param>
	public void Init(GameObject _eff_prefab, float _scale, Vector3 _offset_pos, Vector3 _rot, string _layer_name) {
		use_only_pause_flag = true;

        effect = NGUITools.AddChild(this.gameObject, _eff_prefab);

        // These set the controller's own transform, so the prefab child inherits the offset,
        // rotation and uniform scale; a scale of 2 makes the whole effect twice as large.
        this.transform.localPosition = _offset_pos;
        this.transform.localEulerAngles = _rot;
        this.transform.localScale = Vector3.one * _scale;

		particles = effect.GetComponentsInChildren<ParticleSystem>();
		
		// カメラレイヤー設定の反映
		if(string.IsNullOrEmpty(_layer_name) == false){
			Util.ChangeLayersRecursively( effect.transform, _layer_name );
		}
	}
	
	/// <summary>
	/// エフェクトを停止して削除する
	/// </summary>
	public void Stop() {
		if(particles != null){
			for(int i = 0; i < particles.Length; i++ ){
				if(particles[i] != null){
					particles[i].Stop();
					particles[i].Clear();
				}
			}			
		}

		if (null != effect) {
			Object.Destroy(effect);
		}
	}
}
