using UnityEngine;

/// <summary>
/// アニメーションに仕込んだイベントを受けて eventFuncName に伝える
/// (アニメーションイベントから OnAnimationEvent を呼ぶ)
/// </summary>
public class AnimationEvent : MonoBehaviour
{
	public delegate void EventFunc(GameObject obj, string name);
	public EventFunc eventFuncName;

	public void OnAnimationEvent(string name)
	{
		if (eventFuncName != null) {
			eventFuncName(gameObject, name);
		}
	}
}
