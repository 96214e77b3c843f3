/// <summary>
/// Binds four on/off switches to saved system settings, each toggle saving 1 or 0 at once, and
/// polls the push setting every frame so that a change triggers a device-token request.
/// </summary>
public class Seq_Option : SeqBase
{
	public SwitchingButton bgmFlg;		//BGM
	public SwitchingButton seFlg;		//SE
	public SwitchingButton pushFlg;		//プッシュ通知

	public SwitchingButton equipFlg;	//遭遇モンスター表示

	private int default_push;

	protected override void Start()
	{
		base.Start();

		main.Instance.ShowTopStatus(false, "オプション");

		bgmFlg.Init(SystemSaveDataManager.SystemData.bgm != 0, (flg) => {
			SystemSaveDataManager.SaveBgm( flg ? 1 : 0 );
		});

		seFlg.Init(SystemSaveDataManager.SystemData.se != 0, (flg) => {
			SystemSaveDataManager.SaveSe( flg ? 1 : 0 );
		});

		pushFlg.Init(SystemSaveDataManager.SystemData.push_notifi != 0, (flg) => {
			SystemSaveDataManager.SavePushNotifi( flg ? 1 : 0 );
		});

		equipFlg.Init(SystemSaveDataManager.SystemData.equip != 0, (flg) => {
			SystemSaveDataManager.SaveEquip( flg ? 1 : 0 );
		});

		// Baseline for the comparison in Update, taken after the switches are bound.
		this.default_push = SystemSaveDataManager.SystemData.push_notifi;
	}

	protected override void Update()
	{
		if( this.default_push != SystemSaveDataManager.SystemData.push_notifi ) {
			// The token result is not used on this screen; the baseline is then updated so that
			// the request is made once per change.
			PushNotifyManager.Instance.GetDeviceToken(()=>{
			});
			this.default_push = SystemSaveDataManager.SystemData.push_notifi;
		}
	}
}
