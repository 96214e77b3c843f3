/*
 * Shows a black panel with a status label while the hero is fighting or moving.
 */
using UnityEngine;

public class DungeonPausePanelManager : MonoBehaviour {
	public enum KIND {
		NONE = 0,
		IN_BATTLE,
		WAIT_TURN,
	}
	
	public GameObject go_black_panel;
	public UILabel label;
	
	/// <summary>
	/// Indexed by the KIND value, so NONE clears the label and the order must match the enum.
	/// </summary>
	private string[] message = new string[] {
			"",
			"勇者戦闘中・・・",
			"勇者移動中・・・",
	};
	
	private void Awake() {
		if(null != go_black_panel) {
			Transform tr = go_black_panel.transform;
			UISprite sp = go_black_panel.GetComponent<UISprite>();
			if(null != tr && null != sp) {
				// Moves the panel down by half the normalized height and back up by 640, so a
				// NormalizedHeight of 1136 gives y = -568 + 640 = 72.
				tr.localPosition = new Vector3(0f, -(AspectLayout.NormalizedHeight/2f) + 640f, tr.localPosition.z);
				sp.width = 640;
				sp.height = 640;
			}
		}
	}
	
	public void PutMessage(KIND _kind) {
		if(null != label) {
			label.text = message[(int)_kind];
		}
	}
}
