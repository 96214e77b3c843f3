/*
 * Popup shown during connection waits; it starts its progress bar on Start and forwards start,
 * stop and position calls to prog_man, doing nothing if none is assigned.
 */
using UnityEngine;


public class Pop_ConnectingPopup : SeqPopup {
	public BootLoadProgressManager prog_man;

	protected override void Start() {
		base.Start();

		//プログレスバー動作開始
		StartProgress();
	}
	protected override void Update() {
		base.Update();
	}

	//プログレスバー動作開始
	public void StartProgress() {
		if(null != prog_man) {
			prog_man.StartProgress();
		}
	}

	//プログレスバー停止
	public void StopProgress() {
		if(null != prog_man) {
			prog_man.StopProgress();
		}
	}

	//プログレスバーポジション指定
	public void SetProgressPosition(Vector3 _pos) {
		if(null != prog_man) {
			prog_man.SetPosition(_pos);
		}
	}
}
