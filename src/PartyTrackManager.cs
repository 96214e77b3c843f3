/*
 * Starts Partytrack tracking when the component starts and reports gem purchases to it as one-unit
 * payments in JPY. The static Instance points at the last-awoken object.
 */
using UnityEngine;

public class PartyTrackManager : MonoBehaviour {

	static PartyTrackManager instance = null;
	public static PartyTrackManager Instance {
		get {
			return instance;
		}
	}

	private const int appId = 0;
	private const string appKey = "YOUR_PARTYTRACK_APP_KEY";

	void Awake() {
		// Each Awake overwrites the static reference, so with several instances the last one
		// awoken wins.
		instance = this;
	}

	void Start() {
		Partytrack.openDebugInfo();

		Debug.Log("-------- callsed PartyTrackManager.Start() -------------");
		Partytrack.start(appId, appKey);
	}

	/// <summary>
	/// パーティートラック決済送信
	/// </summary>
	/// <param name="gem_count">購入したジェムの個数</param>
	/// <param name="price">支払った金額（JPY）</param>
	public void SendPayment(int gem_count, int price) {
		string name = string.Format("ジェム{0}個", gem_count);
		Debug.Log("-------- callsed PartyTrackManager.SendPayment(): name=" + name + ", price=" + price.ToString("d") + " -------------");
		// Example: SendPayment(100, 960) sends name ジェム100個, quantity 1, currency JPY, price 960.
		Partytrack.sendPayment(name, 1, "JPY", price);
	}
}
