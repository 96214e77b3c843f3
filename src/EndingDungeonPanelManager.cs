/*
 * Lays out and fades an ending overlay made of a black bottom panel with a gradient strip above
 * it, a message label, a set of image sprites and a logo. Awake sizes and places the panel and
 * gradient from black_panel_height, hides every sprite under image_root and lifts the contents
 * root to the top of the panel. The public methods then fade the label, an image, the logo or the
 * whole panel with half-second alpha tweens, and run the given callback when the tween finishes.
 * Callers chain steps by waiting on those callbacks. Each method does nothing, and never calls
 * back, when its target is unassigned.
 */
using UnityEngine;

public class EndingDungeonPanelManager : MonoBehaviour
{
	public GameObject go_root = null;
	public GameObject go_black_panel = null;
	public GameObject go_upper_grad = null;
	public Transform tr_contents_root = null;
	public UILabel label = null;
	public GameObject image_root = null;
	public GameObject go_logo = null;
	public GameObject go_upper_grad_W = null;
	/// <summary>
	/// Filled in Awake from image_root's child sprites, and stays null when image_root is
	/// unassigned. ShowImage and SetImagePosition index it in GetComponentsInChildren order and
	/// ignore out-of-range indexes.
	/// </summary>
	private UISprite[] sp_images = null;
	/// <summary>
	/// Height in a 640-unit design. Awake computes black_panel_default_height / 640 *
	/// black_panel_height, so with the default of 640 a value of 200 gives a 200-unit panel.
	/// </summary>
	public float black_panel_height = 640f;
	static private float black_panel_default_height = 640f;

	// Use this for initialization
	void Awake()
	{
		if (null != go_black_panel)
		{
			float height = black_panel_default_height / 640f * black_panel_height;

			Transform trans = go_black_panel.transform;
			UISprite sp = go_black_panel.GetComponent<UISprite>();
			if(null != trans && null != sp)
			{
				// Puts y at the bottom edge, -NormalizedHeight / 2, raised by height. For example,
				// a normalized height of 1136 and a height of 200 give y = -568 + 200 = -368.
				trans.localPosition = new Vector3(0f, -(AspectLayout.NormalizedHeight / 2f) + height, trans.localPosition.z);
				sp.width = 640;
				sp.height = (int)height;
			}
			
			if(null != go_upper_grad)
			{
				// Copies the panel's position before trans is reused for the gradient, so the
				// gradient sits 38 units below the panel's y.
				Vector3 pos = trans.localPosition;
				trans = go_upper_grad.transform;
				sp = go_upper_grad.GetComponent<UISprite>();
				if(null != trans && null != sp)
				{
					trans.localPosition = new Vector3(0f, pos.y - 38f, trans.localPosition.z);
					sp.width = 640;
				}
			}
		}
		if (null != image_root)
		{
			sp_images = image_root.GetComponentsInChildren<UISprite>();
			foreach (UISprite sp in sp_images)
			{
				// Every image starts hidden and appears only through ShowImage.
				sp.gameObject.SetActive(false);
			}
		}
		if (null != tr_contents_root)
		{
			// Moves the root to the screen's bottom centre in world space, then raises it by the
			// same height as the black panel so the contents line up with the panel.
			Vector3 pos = main.Instance.main_camera.ScreenToWorldPoint(new Vector3(AspectLayout.ScreenWidth/2f, 0, 0));
			tr_contents_root.position = pos;
			float height = black_panel_default_height / 640f * black_panel_height;
			tr_contents_root.localPosition = new Vector3(tr_contents_root.localPosition.x, tr_contents_root.localPosition.y + height, tr_contents_root.localPosition.z);
		}
	}

	public void PutMessage(string _message, System.Action _on_finished)
	{
		if (null != label)
		{
			// A zero-length tween snaps alpha to 0 before the text changes, so the new text never
			// shows at the old alpha. It then fades to 1 over 0.5 seconds.
			TweenAlpha.Begin(label.gameObject, 0f, 0f);
            label.text = _message;
			UITweener twener = TweenAlpha.Begin(label.gameObject, 0.5f, 1f);
            twener.SetOnFinished(
                () =>
                {
                    if (_on_finished != null)
                    {
						_on_finished();
                    }
                }
            );
		}
	}

	public void EraceMessage(System.Action _on_finished)
	{
		if (null != label)
		{
			UITweener twener = TweenAlpha.Begin(label.gameObject, 0.5f, 0f);
			twener.SetOnFinished(
				() =>
					{
						// The text is cleared only after the fade-out ends, so it stays visible
						// while fading.
						label.text = string.Empty;
						if (_on_finished != null)
						{
							_on_finished();
						}
					}
				);
		}
	}

	public void SetMessagePosition(Vector3 _pos)
	{
		float scale = 1.0f;
		if (null != label)
		{
			label.gameObject.transform.localPosition = _pos;
			label.gameObject.transform.localPosition = new Vector3(_pos.x * scale, _pos.y * scale, _pos.z * scale);
		}
	}

	public void SetMessageFontSize(int _size)
	{
		if (null != label)
		{
			label.fontSize = _size;
		}
	}

	public void SetPivot(UIWidget.Pivot _pivot)
	{
		if (null != label)
		{
			label.pivot = _pivot;
		}
	}

	public void ShowImage(int _index, bool _show, System.Action _on_finished)
	{
		if (null != sp_images)
		{
			if (0 <= _index && _index < sp_images.Length)
			{
				UISprite sprite = sp_images[_index].gameObject.GetComponent<UISprite>();
				if (null != sprite)
				{
					// The start alpha is the opposite of the target: showing starts at 0 and
					// hiding starts at 1. This way the tween always runs the full range.
					sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, _show ? 0f : 1f);
				}

				sp_images[_index].gameObject.SetActive(true);

				UITweener twener = TweenAlpha.Begin(sp_images[_index].gameObject, 0.5f, _show ? 1f : 0f);
				twener.SetOnFinished(
					() =>
						{
						if (!_show)
						{
							// A hidden image is deactivated, restoring the state Awake left it in.
							sp_images[_index].gameObject.SetActive(false);
						}
						
						if (_on_finished != null)
						{
							_on_finished();
						}
						}
					);
			}
		}
	}

	public void SetImagePosition(int _index, Vector3 _pos)
	{
		float scale = 1.0f;

		if (null != sp_images)
		{
			if (0 <= _index && _index < sp_images.Length)
			{
				sp_images[_index].gameObject.transform.localPosition = new Vector3(_pos.x * scale, _pos.y * scale, _pos.z * scale);
			}
		}
	}

	public void ShowLogo(bool _show, System.Action _on_finished)
	{
		if (null != go_logo)
		{
			// Same pattern as ShowImage: a zero-length tween sets the opposite alpha before the
			// object is activated and faded.
			TweenAlpha.Begin(go_logo, 0f, _show ? 0f : 1f);

			go_logo.SetActive(true);

			UITweener twener = TweenAlpha.Begin(go_logo, 0.5f, _show ? 1f : 0f);
			twener.SetOnFinished(
				() =>
					{
					if (!_show)
					{
						go_logo.SetActive(false);
					}
					
					if (_on_finished != null)
					{
						_on_finished();
					}
					}
				);
		}
	}

	public void Show(bool _show, System.Action _on_finished)
	{
		if(_show)
		{
			if(null != go_black_panel && null != go_upper_grad)
			{
				// Both parts drop to zero alpha before go_root is activated, so the overlay never
				// appears at full opacity.
				TweenAlpha.Begin(go_upper_grad, 0f, 0f);
				TweenAlpha.Begin(go_black_panel, 0f, 0f);

				if(null != go_root)
				{
					go_root.SetActive(true);
				}
				
				TweenAlpha.Begin(go_upper_grad, 0.5f, 1f);
				// Only the black panel's tween carries the callback. The gradient's tween has the
				// same 0.5-second length, so both finish together.
				UITweener twener = TweenAlpha.Begin(go_black_panel, 0.5f, 1f);
				twener.SetOnFinished(
					() =>
					{
						if(_on_finished != null)
						{
							_on_finished();
						}
					}
				);
			}
		}
		else
		{
			if(null != go_black_panel && null != go_upper_grad)
			{
				TweenAlpha.Begin(go_upper_grad, 0.5f, 0f);
				UITweener twener = TweenAlpha.Begin(go_black_panel, 0.5f, 0f);
				twener.SetOnFinished(
					() =>
					{
						// The root is turned off only after both fades have run.
						if(null != go_root)
						{
							go_root.SetActive(false);
						}

						if(_on_finished != null)
						{
							_on_finished();
						}
					}
				);
			}
		}
	}
}
