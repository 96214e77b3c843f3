/*
 * Generic dialog with a message and one or two buttons. Init sets the text, lays out the buttons
 * according to type and blocks taps on the dungeon through Seq_Adventure; each button then
 * unblocks taps, runs its optional callback and closes the dialog.
 */
using UnityEngine;

public class Pop_WindowGeneral : SeqPopup
{
	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}
	
    /// <summary>
    /// Init the specified msg, type, yes and no.
    /// </summary>
    /// <param name="msg">Message.</param>
    /// <param name="type">Type.</param>
    /// <param name="yes">Yes.</param>
    /// <param name="no">No.</param>
	public void Init( string msg, int type, System.Action yes, System.Action no = null )
	{
		GameObject root = this.gameObject;
		// Both buttons must exist under this object, since Init positions and toggles them without
		// null checks.
		GameObject bt_yes = Util.Find( root, "Button_Yes", true );
		GameObject bt_no = Util.Find( root, "Button_No", true );
		
		UI_Utils.SetLabel( root, "message", msg );
		
		// ボタン１つ
		if(type == 1)
		{
			// Only type 1 gives a single Yes button centred at x 0; any other value puts Yes at x
			// -112 with No shown beside it.
			Vector3 pos = bt_yes.transform.localPosition;
			pos.x = 0;
			bt_yes.transform.localPosition = pos;
			
			bt_yes.SetActive( true );
			bt_no.SetActive( false );
			
			UI_Utils.SetButton( bt_yes, null, () =>
			   {
					// yes may be null; closeDialog then only unblocks taps and closes.
					this.closeDialog( yes );
			   } );
		}
		// ボタン2つ
		else
		{
			Vector3 pos = bt_yes.transform.localPosition;
			pos.x = -112;
			bt_yes.transform.localPosition = pos;
			
			bt_yes.SetActive( true );
			bt_no.SetActive( true );

			UI_Utils.SetButton( bt_yes, null, () =>
			   {
					this.closeDialog( yes );
			   } );
			UI_Utils.SetButton( bt_no, null, () =>
			   {
					this.closeDialog( no );
			   } );
		}
		
		//--------	周回中のダンジョンはタップ禁止
		//ここに来るときはいずれかのダンジョン中しかないはず
		Seq_Adventure.SetModalDungeon( false );
	}

    /// <summary>
    /// Closes the dialog.
    /// </summary>
    /// <param name="action">Action.</param>
	private void closeDialog(System.Action action)
	{
		//--------	"Yes"または"No"を押したら、タップ禁止解除
		//ここに来るときはいずれかのダンジョン中しかないはず
		Seq_Adventure.SetModalDungeon( true );
		
		// Taps were unblocked just above, so the callback runs with the dungeon accepting taps
		// again and the dialog still open.
		if (action != null)
		{
			action();
		}

		// Close comes after the callback, which runs while this dialog is still present.
		this.Close();
	}
}
