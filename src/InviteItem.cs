/*
 * Drives the invite screen: it shows the player's own code and success count, copies or shares
 * that code, and lets a player who has not yet been invited enter someone else's code. Code entry
 * runs as a chain of coroutines. InputCode opens a popup and waits on flags set by its callbacks.
 * InviteComm then sends the code and polls comm_result until a network callback sets it. Error
 * dialogs restart InputCode from their OK button, so the loop lasts until a code is accepted or
 * the player backs out.
 */
using UnityEngine;
using System.Collections;
using SocialWrapper;

public class InviteItem : MonoBehaviour
{
    const string subject = "仮面の勇者をあそぼう！";

    /// <summary>
    /// {0} is filled with invite_code in OnClickSend.
    /// </summary>
    const string body = "なんとなく懐かしい冒険のフィールドで\n" + 
                        "自分のペースで楽しめる　仮面の勇者をあそぼう！\n\n" + 
                        "コード入力してくれると役に立つ装備をGETできる!?ガチャ券がもらえるよ！\n\n" +
                        "招待コード【{0}】\n\nhttp://sp.game.example";

	public UIButton		codeInputBtn;
	public UIButton		copyBtn;
    public UIButton		lineBtn;
    public UIButton		twitterBtn;
    public UIButton		facebookBtn;
    public UIButton		mailBtn;
	public UIButton		sendBtn;
    public UILabel      label_code;
	public UILabel		label_count;
	public Transform	tr_contents_root;

	private string	invite_code = "";
	private string	input_code = "";

	/// <summary>
	/// 0 while a request is pending, 1 after the success callback, 2 after the failure callback.
	/// </summary>
	private int comm_result = 0;

	void Start()
	{
		ShowInputButton();

		EventDelegate.Set (sendBtn.onClick, OnClickSend);
		sendBtn.isEnabled = true;

		EventDelegate.Set (copyBtn.onClick, OnClickCopy);
		copyBtn.isEnabled = true;
	}

	public void SetContents( string _code , int _count )
	{
		// Also stores the code for copying and sharing; until this runs the code is empty and
		// copying does nothing.
		label_code.text = invite_code = _code;
		label_count.text = string.Format("招待成功人数：{0}/50人" , _count.ToString("d") );
	}

	private void ShowInputButton()
	{
		//招待数が０で招待時の数が０の時表示する
		if( SystemSaveDataManager.SystemData.invited == 0 )
		{
			codeInputBtn.gameObject.SetActive(true);

			//ボタンイベント
			EventDelegate.Set (codeInputBtn.onClick, this.OnClickCodeInput );
			codeInputBtn.isEnabled = true;

			// With the input button shown, the contents sit lower at -280; without it they move up
			// to -190.
			tr_contents_root.localPosition = new Vector3(
				tr_contents_root.localPosition.x ,
				-280f ,
				tr_contents_root.localPosition.z
			);
		}
		else 
		{
			codeInputBtn.isEnabled = false;
			codeInputBtn.gameObject.SetActive(false);

			tr_contents_root.localPosition = new Vector3(
				tr_contents_root.localPosition.x ,
				-190f ,
				tr_contents_root.localPosition.z
			);
		}
	}

	void OnClickCodeInput()
	{
		StartCoroutine( InputCode() );
	}

	void OnClickCopy()
	{
		if( ! string.IsNullOrEmpty( invite_code ) )
		{
			ClipBoard.Send ( invite_code );

			Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(
				Pop_SystemMessage.WindowType.Small_Message,
				null
			);
			
			window.AddButton(
				Pop_SystemMessage.ButtonType.Yes,
				"ＯＫ",
				() => {
					window.Close();
				},
				SoundUtil.SE.SE_NA
			);

			window.Message
			(
				"招待コード入力",
				"招待コードをコピーしました" ,
				null
			);
		}
	}

	void OnClickSend()
	{
		// The title line is put in front of the formatted body before sharing.
		string message = ( "仮面の勇者をあそぼう！\n\n" + string.Format( body , invite_code ) );
		SocialConnector.Share( message );
	}

	private IEnumerator InputCode()
	{

		bool is_pp_close = false;
		bool is_pp_error = false;

		// Cleared first, so backing out (which never sets the code) leaves InviteComm with an
		// empty code and nothing to send.
		input_code = "";



		Pop_CodeInput.PopupForeground(
				"招待コード入力" , "" ,
				
				( _popup ) => {
					input_code = _popup.GetInput();

					// Only exactly 12 characters pass. Anything else closes the popup, marks an
					// error so no request is sent, and offers a retry dialog.
					if( ! string.IsNullOrEmpty( input_code ) && input_code.Length == 12 )
					{
						_popup.Close();
						
						is_pp_close = true;
					}
					else 
					{						
						
						_popup.Close();
						is_pp_close = true;
						is_pp_error = true;
						
						Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(
							Pop_SystemMessage.WindowType.Small_Message,
							null
						);
						
						window.AddButton(
							Pop_SystemMessage.ButtonType.Yes,
							"ＯＫ",
							() => {
								window.Close();				
								StartCoroutine( InputCode() );
							},
							SoundUtil.SE.SE_NA
						);

						window.Message
						(
							"招待コード入力",
							"正しいコードを入力してください" ,
							null
						);
					}
				} ,
				
				"確認",
				12,
				
				( _popup ) => {
					_popup.Close();
					is_pp_close = true;
				} ,

				"戻る"
		);

		
		
		// Polls once per frame until either popup callback closes the popup.
		while( ! is_pp_close )
		{
			yield return null ;
		}

		if( ! is_pp_error )
		{
			StartCoroutine( InviteComm() );
		}

		
		
	}

	private IEnumerator InviteComm()
	{
		//入力のエラーチェック
		if( SystemSaveDataManager.SystemData.invited == 0 && ! string.IsNullOrEmpty( input_code ) )
		{
			NwManager nm = NwManager.Instance;
			
			//送信
			NwCmdInvite nc = nm.GetCmd<NwCmdInvite>();
			
			nc.SetCallBack( NwSuccessCallback , NwFailedCallback );
			
			// Reset before sending, so the wait below ends only on this request's callback.
			comm_result = 0;
			
			nc.ExecCmd(
					input_code
					, true
			);
			
			while( comm_result == 0 )
			{
				yield return null ;
			}
			
			int error_code = nc.responce_error;
			// Success needs both the success callback and a zero server error. A failed request
			// falls into the error branch with whatever error code the command holds.
			if ( comm_result == 1 && error_code == 0)
			{
				//成功
				SystemSaveDataManager.SaveInvite( 1 );

				// Re-checks the input button against the saved invite state.
				ShowInputButton();
				
				Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(
					Pop_SystemMessage.WindowType.Small_Message,
					null
				);
				
				window.AddButton(
					Pop_SystemMessage.ButtonType.Yes,
					"ＯＫ",
					() => {
						window.Close();
					},
					SoundUtil.SE.SE_NA
				);

				window.Message
				(
					"招待コード入力",
					"招待コードを受け付けました\n" +
					"プレゼントBOXから\n" +
					"招待特典を受けとてください" ,
					null
				);
			}
			else
			{
				//エラー
				string[] error_msg = new string []
				{
					"招待コードを受け付けました\n" +
					"プレゼントBOXから\n" +
					"招待特典を受けとてください" ,
	
					"正しいコードを入力してください" , 
                    "このコードは既に\n既定の人数を招待しています" ,
					"招待を受けることはできません"
				};

				// A zero code (no server answer) or any server code past the end of the table falls
				// back to the last message, index 3.
				if( error_code == 0 || error_code >= error_msg.Length )
				{
					error_code = 3;
				}
				
				Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(
					Pop_SystemMessage.WindowType.Small_Message,
					null
				);
				
				window.AddButton(
					Pop_SystemMessage.ButtonType.Yes,
					"ＯＫ",
					() => {
						//ダイアログをクローズ
						window.Close();
						
						//もう一度
						StartCoroutine( InputCode() );
					},
					SoundUtil.SE.SE_NA
				);
				
				window.Message
				(
					"招待コード入力",
					error_msg[ error_code ] ,
					null
				);
				
			}
		}
	}
	
	private void NwSuccessCallback()
	{
		Debug.Log("Success!");
		comm_result = 1;
	}
	
	//通信に失敗した時に呼ばれます。
	private void NwFailedCallback(NetworkError error)
	{
		Debug.Log("Error!");
		comm_result = 2;
	}

}
