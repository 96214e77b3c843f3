using UnityEngine;

/// <summary>
/// Copies the room camera's viewport once, in Awake; later changes to it are not followed.
/// </summary>
public class SlotCameraManager : MonoBehaviour {
    // =============
    // private field

    // カメラ
    private Camera camera_slot = null;

    // =============
    // MonoBehaviour method

    void Awake() {
        camera_slot = gameObject.GetComponent<Camera>();
        Init();
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    // =============
    // private method

    // 初期化
    private void Init() {
        // If Seq_Adventure or its room camera does not exist yet, the viewport is left as set in
        // the scene.
        if((null != camera_slot) && (null != Seq_Adventure.Instance) && (null != Seq_Adventure.Instance.camera_room3D)) {
            camera_slot.rect = Seq_Adventure.Instance.camera_room3D.rect;
        }
    }
}
