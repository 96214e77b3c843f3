//----------------------------------------------------------------------
//! ブーストメニュー
//----------------------------------------------------------------------
public class Pop_WindowBoostMenu : SeqPopup
{
	/// <summary>
	/// May be left unassigned, in which case both methods do nothing.
	/// </summary>
	public BoostMenuWindowManager win_man;
	
	protected override void Start()
	{
		base.Start();
	}
	
    protected override void Update()
	{
		base.Update();
	}
	
	public void OpenBoostMenu( int _enemy_type, bool _with_weak_effect )
	{
		if ( null != win_man ) {
			// Passes the enemy type and weak-effect flag through to the manager unchanged.
			win_man.OpenBoostMenu( _enemy_type, _with_weak_effect );
		}
	}
	
	public void CloseBoostMenu()
	{
		if ( null != win_man ) {
			win_man.CloseBoostMenu();
		}
	}
	
}
