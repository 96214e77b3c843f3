//----------------------------------------------------------------------
//! OK確認ダイアログ
//----------------------------------------------------------------------
public class Pop_WindowConfirm : SeqPopup
{
	public delegate void OnClickConfirm();
	
	//--------------------------------
	//! パラメータ
	//--------------------------------
	public OnClickConfirm				on_click_confirm;
	
	/// <summary>
	/// Both labels are optional; SetTitle and SetMessage skip an unassigned one.
	/// </summary>
	public UILabel						label_titile;
	public UILabel						label_message;
	
	protected override void Start()
	{
		base.Start();
	}

    protected override void Update()
	{
		base.Update();
	}
	
	public void Init( string _title, string _message, OnClickConfirm _onclick = null )
	{
		this.SetTitle( _title );
		this.SetMessage( _message );
		
		// Defaults to null, so OK then only closes the dialog.
		this.on_click_confirm = _onclick;
	}
	
	public void SetTitle( string _title )
	{
		if( null != this.label_titile ) {
			this.label_titile.text = _title;
		}
	}
	
	public void SetMessage( string _message )
	{
		if( null != this.label_message ) {
			this.label_message.text = _message;
		}
	}
	
	public void OnClickOK()
	{
		// Close is called first and the callback runs afterwards; with no callback, OK only
		// closes.
		Close();
		
		//--------
		if( null != this.on_click_confirm ) {
			this.on_click_confirm.Invoke();
		}
	}
}
