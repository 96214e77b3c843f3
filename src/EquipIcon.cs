/*
 * Displays one item icon built from a prefab, with an optional new badge, got stamp, mask, check
 * box and gray state. Icon textures load lazily: ShowItem clears the texture and raises
 * changeTexture, and Update requests the texture from CardDataLoaderManager once that loader is
 * idle, falling back to a placeholder chosen by equipment kind. Update also syncs the button's
 * enabled state to isButton each frame and fires the hold callback while the button stays pressed.
 * Generate builds and resizes instances, and Init wires the callbacks before items are shown.
 */
using System.Collections;
using UnityEngine;

public class EquipIcon : MonoBehaviour
{
	public UITexture iconSprite;
	public UISprite newSprite;
	public UISprite bgSprite;
	public UISprite getStamp;
	public UISprite maskSprite;
	public UIButton button;
	public UILabel label;
	public UISprite checkBox;
	private bool isButton;
	private bool isButtonDefault;
	private int loadCnt;
	private bool changeTexture;
	public EquipIconStatus statusLabel;

	public ItemData.Row nowMaster
	{
		get;
		private set;
	}

	public ItemManager.ItemRow nowStatus
	{
		get;
		private set;
	}

	public bool IsLoading
	{
		get
		{
			// A pending texture request counts as loading, so callers can wait until the icon is
			// settled.
			return loadCnt + (changeTexture ? 1 : 0) > 0;
		}
	}

	public bool IsChecked
	{
		get
		{
			return checkBox.spriteName == "checkBox_ON_DZ";
		}
		set
		{
			checkBox.gameObject.SetActive(true);
			checkBox.spriteName = (value ? "checkBox_ON_DZ" : "checkBox_OFF_DZ");
		}
	}

	public bool IsGray
	{
		get
		{
			return this.button.defaultColor == Color.gray;
		}
		set
		{
			Color color = (!value) ? Color.white : Color.gray;
			button.defaultColor = color;
			iconSprite.color = color;
			if (this.newSprite)
			{
				this.newSprite.color = color;
			}
			if (this.bgSprite)
			{
				bgSprite.color = color;
			}
		}
	}

	public bool IsIconGray
	{
		set
		{
			Color color = (!value) ? Color.white : Color.gray;
			iconSprite.color = color;
		}
	}

	public void HideCheckBox()
	{
		this.checkBox.gameObject.SetActive(false);
	}

	private void Awake()
	{
		isButtonDefault = false;
		isButton = false;
	}

	private void Update()
	{
		// Defers the request until the card loader is idle, then clears the flag so that only one
		// request is made.
		if (changeTexture && !CardDataLoaderManager.Instance.IsLoading)
		{
			changeTexture = false;
			CardDataLoaderManager.Instance.GetTexture("icon_" + nowMaster.icon_spr_name, delegate(Texture tex)
			{
				// Applies the result only if no newer request is pending and nothing has filled
				// the icon in the meantime, so a late callback cannot overwrite an icon that is
				// already set.
				if (!changeTexture && iconSprite.mainTexture == null)
				{
					iconSprite.mainTexture = tex;
					if (tex == null)
					{
						SetQuestionTexture();
					}
				}
			}, false);
		}
		// Changes to isButton take effect on the next Update, and the collider follows so that a
		// disabled icon receives no touches.
		if (button.enabled != isButton)
		{
			button.enabled = isButton;
			button.collider.enabled = isButton;
			button.SetState(UIButtonColor.State.Normal, true);
		}
		if (holdEvent != null)
		{
			if (button.state == UIButtonColor.State.Pressed)
			{
				holdTime += Time.deltaTime;
			}
			else
			{
				holdTime = 0f;
			}
			// Holding fires the event after more than 0.5 s and resets the timer, so a long press
			// repeats about every half second.
			if (holdTime > 0.5f)
			{
				holdEvent();
				holdTime = 0f;
			}
		}
	}

	private static GameObject[] prefabs = new GameObject[2];

	private static GameObject GetPrefab(bool isLabel)
	{
		// Slot 0 caches the plain prefab and slot 1 the label variant; each is loaded from
		// Resources only once.
		if (prefabs[(!isLabel) ? 0 : 1] == null)
		{
			string path = "Prefabs/Common/EquipIcon";
			if (isLabel)
			{
				path += "_Label";
			}
			prefabs[(!isLabel) ? 0 : 1] = Resources.Load<GameObject>(path);
		}
		return prefabs[(!isLabel) ? 0 : 1];
	}

	public static EquipIcon Generate_LabelIcon(Transform parent)
	{
		return EquipIcon.Generate(parent, Vector3.zero, 118, true);
	}

	public static EquipIcon Generate_DefaultIcon(Transform parent)
	{
		return EquipIcon.Generate(parent, Vector3.zero, 118, false);
	}

	public static EquipIcon Generate(Transform parent, Vector3 position, int size = 118, bool isLabel = false)
	{
		EquipIcon component = (UnityEngine.Object.Instantiate(EquipIcon.GetPrefab(isLabel)) as GameObject).GetComponent<EquipIcon>();
		Transform transform = component.transform;
		TransformUtility.SetParent(transform, parent);
		transform.localPosition = position;
		// The scale is taken from the icon width before the loop changes it: a 100-wide icon asked
		// for 118 gives 1.18, so a 50-wide child becomes 59 after truncation.
		float num = (float)size / (float)component.iconSprite.width;
		UIWidget[] componentsInChildren = transform.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget uiwidget in componentsInChildren)
		{
			uiwidget.width = (int)((float)uiwidget.width * num);
			uiwidget.height = (int)((float)uiwidget.height * num);
		}
		if (null != component.maskSprite)
		{
			// The mask is matched to the icon's new size after scaling.
			component.maskSprite.width = component.iconSprite.width;
			component.maskSprite.height = component.iconSprite.height;
		}
		return component;
	}

	public void Init(System.Action buttonEvent = null, System.Action buttonHoldEvent = null, bool is_mask = false)
	{
		if (buttonEvent != null || buttonHoldEvent != null)
		{
			isButton = true;
			isButtonDefault = true;
			// Clicks only run buttonEvent; a hold-only setup still enables the button so that the
			// press can be detected.
			EventDelegate.Set(button.onClick, delegate()
			{
				if (buttonEvent != null)
				{
					buttonEvent();
				}
			});
			holdEvent = buttonHoldEvent;
		}
		else
		{
			isButton = false;
			isButtonDefault = false;
		}
		if (null != this.maskSprite)
		{
			if (is_mask)
			{
				this.maskSprite.cachedGameObject.SetActive(true);
			}
			else
			{
				this.maskSprite.cachedGameObject.SetActive(false);
			}
		}
	}

	public void ShowManagedItem(ItemManager.ItemRow data, bool isNew, int isGetStamp = -1)
	{
		nowStatus = data;
		ShowItem(data.item_id, isNew, isGetStamp);
	}

	public void ShowItem(int item_id, bool isNew, int isGetStamp = -1)
	{
		base.gameObject.SetActive(true);
		nowMaster = ItemData.getRowData(item_id);
		if (this.newSprite)
		{
			this.newSprite.cachedGameObject.SetActive(isNew);
		}
		if (this.getStamp)
		{
			// A value of 0 shows the stamp at once and grays the icon, 1 plays the stamp
			// animation, and any other value hides it.
			if (isGetStamp == 0)
			{
				this.getStamp.cachedGameObject.SetActive(true);
				IsIconGray = true;
			}
			else if (isGetStamp == 1)
			{
				base.StartCoroutine(StampAnimation());
			}
			else
			{
				this.getStamp.cachedGameObject.SetActive(false);
			}
		}
		// Restores the clickability chosen in Init, undoing any override from ShowQuestion.
		isButton = isButtonDefault;
		SetIconTexture();
	}

	public void ShowManagedQuestion(ItemManager.ItemRow data = null, bool isButton = false)
	{
		nowStatus = data;
		ShowQuestion((data == null) ? -1 : data.item_id, isButton);
	}

	public void ShowQuestion(int item_id, bool isButton = false)
	{
		base.gameObject.SetActive(true);
		nowMaster = ItemData.getRowData(item_id);
		if (nowMaster == null)
		{
			nowStatus = null;
		}
		if (this.newSprite)
		{
			this.newSprite.cachedGameObject.SetActive(false);
		}
		if (this.getStamp)
		{
			this.getStamp.cachedGameObject.SetActive(false);
		}
		this.isButton = isButton;
		// Cancels any pending texture request; once the placeholder is set, a late callback finds
		// the icon filled and leaves it alone.
		changeTexture = false;
		SetQuestionTexture();
	}

	public void HideItem()
	{
		base.gameObject.SetActive(false);
	}

	private void SetIconTexture()
	{
		if (nowMaster != null)
		{
			iconSprite.mainTexture = null;
			changeTexture = true;
		}
		else
		{
			SetQuestionTexture();
		}
	}

	private void SetQuestionTexture()
	{
		string str = string.Empty;
		ItemData.ITEM_KIND item_KIND = ItemData.ITEM_KIND.NONE;
		if (nowMaster != null)
		{
			ItemData.EquipData equipData = ItemData.getEquipData(nowMaster.item_id);
			if (equipData != null)
			{
				item_KIND = equipData.type;
			}
		}
		switch (item_KIND)
		{
		case ItemData.ITEM_KIND.EQ_WEAPON:
			str = "sw_99999";
			break;
		case ItemData.ITEM_KIND.EQ_ARMOR:
			str = "ar_99999";
			break;
		case ItemData.ITEM_KIND.EQ_SHIELD:
			str = "sh_99999";
			break;
		case ItemData.ITEM_KIND.EQ_HELM:
			str = "he_99999";
			break;
		default:
			str = "item_99999";
			break;
		}
		iconSprite.mainTexture = Resources.Load<Texture>("Texture/Card/icon_" + str);
	}

	private IEnumerator StampAnimation()
	{
		if (this.getStamp)
		{
			yield return new WaitForSeconds(1f);
			SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se048, false);
			// Zero-duration tweens snap the stamp to four times its size and full transparency
			// before it is shown; it then shrinks to normal size and fades in over 0.3 s.
			TweenScale.Begin(this.getStamp.cachedGameObject, 0f, new Vector3(4f, 4f, 1f));
			TweenAlpha.Begin(this.getStamp.cachedGameObject, 0f, 0f);
			this.getStamp.cachedGameObject.SetActive(true);
			TweenScale.Begin(this.getStamp.cachedGameObject, 0.3f, new Vector3(1f, 1f, 1f));
			TweenAlpha.Begin(this.getStamp.cachedGameObject, 0.3f, 1f);
			IsIconGray = true;
		}
		yield break;
	}

	private float holdTime;

	private System.Action holdEvent;
}
