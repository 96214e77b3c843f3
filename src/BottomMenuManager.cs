/*
 * Bottom menu that registers itself as a static singleton and binds five child buttons by name to
 * screen changes. Awake sets the instance and OnDestroy clears it, so Instance is null before
 * Awake and after destruction. Start calls Init, which binds the handlers, enables the buttons and
 * then collects them for EnableButton.
 */
using UnityEngine;

public class BottomMenuManager : MonoBehaviour 
{
	
	public const int BOTTOM_MENU_HEIGHT = 130;

	static BottomMenuManager instance;
	public static BottomMenuManager Instance
	{
		get{ return instance; }
	}


	UIButton[] buttons;

	void Awake()
	{
		instance = this;
	}

	void Start () 
	{
		Init();
	}
	
	void Update () 
	{

	}

	void OnDestroy(){
		instance = null;
		Debug.Log("Bottom menu on destroy");
	}

	void Init()
	{
		GameObject self = gameObject;

		UI_Utils.SetButton(self, "Button1", () => { 
			SequenceManager.Instance.CurSeq.ChangeSequence("KoARoom");
		} );

		UI_Utils.SetButton(self, "Button2", () => { 
			SequenceManager.Instance.CurSeq.ChangeSequence("MyRoom");
		} );

		UI_Utils.SetButton(self, "Button3", () => { 
			// Quest select is set up only when the sequence change reports success.
			if (SequenceManager.Instance.CurSeq.ChangeSequence("QuestMap"))
			{
				SequenceManager.Instance.CurGameObject.GetComponent<Seq_QuestMap>().InitQuestSelect();
			}
		} );

		UI_Utils.SetButton( self, "Button4", () => {
			SequenceManager.Instance.OpenPopupFromSeqBase("Window03Status", new Vector3(0, 0, 0));
		} );

		UI_Utils.SetButton(self, "Button5", () => { 
			SequenceManager.Instance.CurSeq.ChangeSequence("Setting");
		} );

		UI_Utils.SetButtonState(self, "Button1", true );
		UI_Utils.SetButtonState(self, "Button2", true );
		UI_Utils.SetButtonState(self, "Button3", true );
		UI_Utils.SetButtonState(self, "Button4", true );
		UI_Utils.SetButtonState(self, "Button5", true );

		// Collected after setup, so buttons stays null until Start has run.
		buttons = self.GetComponentsInChildren<UIButton>();

	}

	public void EnableButton(bool is_enable)
	{
		// Null check covers calls made before Start has filled the array.
		if (buttons != null)
		{
			foreach (UIButton button in buttons)
			{
				button.isEnabled = is_enable;
			}
		}
	}

}
