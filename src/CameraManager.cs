/*
 * Keeps one main camera reference behind a static instance set in Awake; SetMainCamera replaces
 * that camera at any time.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {
	public Camera main_camera;

	static private CameraManager instance = null;
	static public CameraManager Instance {
		get {
			return instance;
		}
	}

	public Camera MainCamera {
		get {
			return main_camera;
		}
	}

	void Awake(){
		instance = this;
	}

	public void SetMainCamera(Camera _cam){
		main_camera = _cam;
	}
}
