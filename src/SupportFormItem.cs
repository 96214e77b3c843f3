/*
 * Fills the read-only labels with the device model, the OS and the stored user id at Awake. On
 * confirm, it passes those three label texts and the two typed inputs to the callback given to
 * SetDelegete.
 */
using UnityEngine;

/// <summary>
/// お問い合わせフォームの入力行。端末情報とユーザーIDを表示し、確認ボタンで入力内容を渡す。
/// </summary>
public class SupportFormItem : MonoBehaviour
{
	public delegate void OnConfirm(string phoneType, string osVer, string userId, string mailAddr, string userForm);

	public UILabel phoneType;
	public UILabel osVer;
	public UILabel userId;
	public UIInput mailAddr;
	public UIInput userForm;
	public UIButton confirmButton;

	void Awake()
	{
		phoneType.text = SystemInfo.deviceModel;
		osVer.text = SystemInfo.operatingSystem;
		userId.text = SystemSaveDataManager.SystemData.user_id3;
	}

	/// <summary>
	/// EventDelegate.Set replaces any earlier click handler, so only the latest callback runs, and
	/// the field values are read at click time.
	/// </summary>
	public void SetDelegete(OnConfirm on_confirm)
	{
		EventDelegate.Set(confirmButton.onClick, () => {
			on_confirm(phoneType.text, osVer.text, userId.text, mailAddr.value, userForm.value);
		});
	}
}
