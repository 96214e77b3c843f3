/*
 * Copies the five values of a support message onto labels unchanged, so the confirm row shows
 * exactly what SetContents received.
 */
using UnityEngine;

/// <summary>
/// お問い合わせ確認ウィンドウの表示行。送信する内容をそのまま出す。
/// </summary>
public class SupportFormItemConfirm : MonoBehaviour
{
	public UILabel phoneType;
	public UILabel osVer;
	public UILabel userId;
	public UILabel mailAddr;
	public UILabel userForm;

	public void SetContents(string _phoneType, string _osVer, string _userId, string _mailAddr, string _userForm)
	{
		phoneType.text = _phoneType;
		osVer.text = _osVer;
		userId.text = _userId;
		mailAddr.text = _mailAddr;
		userForm.text = _userForm;
	}
}
