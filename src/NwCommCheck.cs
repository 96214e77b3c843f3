/*
 * Runs a connection check as a coroutine on one scene MonoBehaviour, reached through a static
 * Instance set in Awake and cleared in OnDestroy. StartCommCheck stores the caller's callback in
 * onFinished and starts Check, which calls the get-versions API and waits for it. commGetVersions
 * turns that API's error into a STATUS value; Check reads it to choose a path, then can test that
 * all asset bundles are present. A start is refused while status is CHECKING. Maintenance and
 * missing-bundle results go through delegates that report the status and return to the Title
 * sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ネット通信状況チェック
/// </summary>
public class NwCommCheck : MonoBehaviour
{
    /// <summary>
    /// Holds whichever object ran Awake last; destroying any instance sets it to null.
    /// </summary>
    private static NwCommCheck instance = null;
    /// <summary>
    /// シングルトンのインスタンスを取得
    /// </summary>
    public static NwCommCheck Instance
    {
        get{ return instance; }
    }

    /// <summary>
    /// ステータス
    /// </summary>
    public enum STATUS
    {
        /// <summary>
        /// 未実行
        /// </summary>
        NONE,
        
        /// <summary>
        /// チェック中
        /// </summary>
        CHECKING,
        
        /// <summary>
        /// 完了: 成功
        /// </summary>
        DONE_SUCCESS,
        
        /// <summary>
        /// 完了: 失敗
        /// </summary>
        DONE_ERROR,

        /// <summary>
        /// 完了: 失敗(アセットバンドルバージョン)
        /// </summary>
        DONE_ERROR_AB,

        /// <summary>
        /// 完了: 失敗(チュートリアル中)
        /// </summary>
        DONE_ERROR_TUTORIAL,

        /// <summary>
        /// 完了: 失敗(アプリバージョン)
        /// </summary>
        DONE_ERROR_APP_VER,

        /// <summary>
        /// 完了: 失敗(メンテナンス中)
        /// </summary>
        DONE_ERROR_MAINTENANCE,
    }

    private STATUS status;
    /// <summary>
    /// ステータスを取得
    /// </summary>
    public STATUS Status
    {
        get{ return this.status; }
    }

    /// <summary>
    /// 通信処理終了後に呼ばれるデリゲート
    /// </summary>
    /// <param name='_status'>
    /// 通信処理ステータス
    /// </param>
    public delegate void OnFinished(STATUS _status);
    /// <summary>
    /// 通信処理終了後に呼ばれるデリゲート
    /// </summary>
    public OnFinished onFinished;


    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 破棄時に呼ばれます
    /// </summary>
    private void OnDestroy()
    {
        instance = null;
    }


    //
    // イベント
    

    /// <summary>
    /// 通信状況確認を開始する.
    /// </summary>
    /// <param name='_show_error'>
    /// ネットワークエラーが発生した場合にメッセージを表示するかどうか.
    /// </param>
    /// <param name="_check_ab_ver">AssetBundleバージョンチェックを行うか</param>
    /// <param name="_use_dafault_try_count">デフォルトのリトライ回数を使用するかどうか</param>
    /// <param name='_on_finished'>
    /// 通信確認処理終了時に呼ばれるデリゲート.
    /// </param>
    /// <returns>
    /// 実行されたら、true.
    /// </returns>
    public bool StartCommCheck(bool _show_error, bool _check_app_ver, bool _check_ab_ver,
                               OnFinished _on_finished, bool _use_dafault_try_count = true)
    {
        //実行中は無視
        if (status == STATUS.CHECKING) 
        {
			Debug.LogWarning ("チェック実行中");
			if( _on_finished != null ){
                // This caller gets CHECKING, but onFinished is not replaced, so the running check
                // still reports to the earlier caller.
                _on_finished(STATUS.CHECKING);
            }
            return false;
        }

        // チュートリアルのときはリクエストを投げない
        if(TutorialManager.IsTutorial)
        {
			if( _on_finished != null ){
                // Status is left unchanged, so the Status property keeps showing the previous
                // result.
                _on_finished(STATUS.DONE_ERROR_TUTORIAL);
            }

			return false;
		}

        // Each accepted start overwrites the callback.
        onFinished = _on_finished;
        StartCoroutine (Check(_show_error, _check_app_ver, _check_ab_ver, _use_dafault_try_count));
        return true;
    }

    /// <summary>
    /// 通信状況を確認する.
    /// </summary>
    private IEnumerator Check(bool _show_error, bool _check_app_ver, bool _check_ab_ver, bool _use_dafault_try_count)
    {
        // Reboot resume is turned back on only on the plain error and success paths. App-version,
        // maintenance and asset-bundle failures leave it false.
        SequenceManager.Instance.CanResumeReboot = false;
        
        // ステータス更新
        status = STATUS.CHECKING;

        // バージョンチェック
        yield return StartCoroutine(commGetVersions(_show_error, _check_app_ver, _use_dafault_try_count));

        // 失敗したとき
        if (status == STATUS.DONE_ERROR) 
        {
            // A general failure re-enables reboot resume before calling back.
            SequenceManager.Instance.CanResumeReboot = true;

            // コールバック呼び出し
			if( onFinished != null ){
                onFinished(STATUS.DONE_ERROR);
            }
            yield break;
        }

        //アプリのバージョン不正
        if (status == STATUS.DONE_ERROR_APP_VER)
        {
            // コールバック呼び出し
            if (onFinished != null)
            {
                // Only the callback runs here; no screen change is made for an app-version
                // failure.
                onFinished(STATUS.DONE_ERROR_APP_VER);
            }
            yield break;
        }

        //メンテナンス中
        if (status == STATUS.DONE_ERROR_MAINTENANCE)
        {
			// Called directly with no popup, so the callback and the return to Title happen
			// immediately.
			MaintenanceWarningDelegate(-1);
			yield break;
        }

        // アセットバンドルが全DLであるかどうか
        if( _check_ab_ver && !main.dataManager.isExistAllAssetBundle() ) 
        {
            
            // The status is set before the popup, but the callback runs only later, from
            // ABWarningDelegate.
            status = STATUS.DONE_ERROR_AB; 
            // ABWarningDelegate is passed to the popup, so the callback and the Title transition
            // happen from there.
            WarningManager.Instance.PopupWarning(string.Empty,"ゲームデータの更新が必要です。\nタイトル画面に戻ります。", -1, true, ABWarningDelegate, false);
            yield break;
        }


        // Reached only when the version call succeeded and the bundle check passed or was skipped.
        SequenceManager.Instance.CanResumeReboot = true;
        
        // 成功
        status = STATUS.DONE_SUCCESS;
        
        // コールバック呼び出し
        if( onFinished != null ){
            // Success is reported only after status has been set, so Status already reads
            // DONE_SUCCESS inside the callback.
            onFinished(STATUS.DONE_SUCCESS);
        }
    }

    /// <summary>
	/// AB警告用のデリゲート
	/// </summary>
	/// <param name="param"></param>
	private void ABWarningDelegate(int param)
	{
		// Reports DONE_ERROR_AB, then hides the top status, bottom menu and background before
		// switching to Title.
		if (onFinished != null)
		{
			onFinished(STATUS.DONE_ERROR_AB);
		}

		main.Instance.ShowTopStatus(false, null);
		main.Instance.ShowBottomMenu(false, true);
		main.Instance.HideBackGropund();
		main.Instance.DestroyBackGround();
		// Passes false along with the "Title" sequence name.
		SequenceManager.Instance.ChangeSequence("Title", false);
	}

	/// <summary>
	/// メンテナンス中用のデリゲート
	/// </summary>
	/// <param name="param"></param>
	private void MaintenanceWarningDelegate(int param)
	{
		if (onFinished != null)
		{
			// Reports maintenance before tearing down the same UI pieces as the bundle case.
			onFinished(STATUS.DONE_ERROR_MAINTENANCE);
		}

		main.Instance.ShowTopStatus(false, null);
		main.Instance.ShowBottomMenu(false, true);
		main.Instance.HideBackGropund();
		main.Instance.DestroyBackGround();
		// Same Title transition as the asset-bundle path.
		SequenceManager.Instance.ChangeSequence("Title", false);
	}
    
    /// <summary>
    /// バージョン履歴取得APIを呼び出します.
    /// </summary>
    private IEnumerator commGetVersions(bool _show_error, bool _check_app_ver, bool _use_dafault_try_count)
    {        
        // バージョン取得API実行
        NwManager nm = NwManager.Instance;
        // The command object comes from NwManager rather than being created here.
        NwCmdGetVersions nc = nm.GetCmd<NwCmdGetVersions>();
        nc.ExecCmd(_show_error, _check_app_ver, _use_dafault_try_count);
        
        // 完了待ち
        while (!nc.IsFinished ())
        {
            // エラーになった!
            if (nc.IsError ())
            {
                // The wait ends as soon as the command reports an error, even if it is not
                // finished. Otherwise it yields one frame per pass.
                break;
            }
            yield return null;
        }

        // 成功したとき
        if (nc.IsError() == false)
        {
            // On success status stays CHECKING, so Check moves on past all of its error tests.
            Debug.Log ("GetVersions Success!");
        }
        // アプリのバージョンが不正な場合
        else if (nm.LastError == NetworkError.NeedVersionUp)
        {
            status = STATUS.DONE_ERROR_APP_VER;
        }
        // メンテナンス中
        else if (nm.LastError == NetworkError.Maintenance)
        {
			status = STATUS.DONE_ERROR_MAINTENANCE;
        }
        // 失敗
        else
        {
            status = STATUS.DONE_ERROR;
        }
    }
}
