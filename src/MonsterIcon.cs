/*
 * Shows one enemy icon, either its own texture looked up by data_num or a shared placeholder, with
 * an optional click callback that receives this icon. Clickability set through isButton reaches
 * the button and its collider on the next Update.
 */
using UnityEngine;

public class MonsterIcon : MonoBehaviour
{
	public UITexture enemyTex;
	public UIButton button;
	private bool isButton;
	private bool isButtonDefault;

	public EnemyData.Row nowData
	{
		get;
		private set;
	}

	private void Awake()
	{
		isButtonDefault = false;
		isButton = false;
	}

	private void Update()
	{
		if (button.enabled != isButton)
		{
			button.enabled = isButton;
			button.collider.enabled = isButton;
			button.SetState(UIButtonColor.State.Normal, true);
		}
	}

	public void Init(System.Action<MonsterIcon> buttonEvent = null)
	{
		if (buttonEvent != null)
		{
			isButton = true;
			isButtonDefault = true;
			EventDelegate.Set(button.onClick, delegate()
			{
				buttonEvent(this);
			});
		}
		else
		{
			isButton = false;
			isButtonDefault = false;
		}
	}

	public void ShowItem(EnemyData.Row data)
	{
		base.gameObject.SetActive(true);
		nowData = data;
		isButton = isButtonDefault;
		SetTexture(false);
	}

	public void ShowQuestion(EnemyData.Row data = null, bool isButton = false)
	{
		base.gameObject.SetActive(true);
		nowData = data;
		// Question mode can override clickability, and a later ShowItem restores the choice made
		// in Init.
		this.isButton = isButton;
		SetTexture(true);
	}

	public void HideItem()
	{
		base.gameObject.SetActive(false);
	}

	private void SetTexture(bool question = false)
	{
		if (question)
		{
			enemyTex.mainTexture = Resources.Load<Texture>("Texture/Card/icon_item_99999");
		}
		else
		{
			// Requires nowData to be set, so ShowItem needs a non-null row.
			string data_num = nowData.data_num;
			enemyTex.mainTexture = Resources.Load<Texture>("Texture/Monster/icon_" + data_num);
		}
	}
}
