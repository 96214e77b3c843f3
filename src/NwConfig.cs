/*
 * Holds static network settings: the client version, the latest released version, server hosts,
 * and retry, wait and timeout values. The version checks decide which host GetHostWebView returns.
 */
using UnityEngine;

/// <summary>
/// ネットワーク設定
/// </summary>
public class NwConfig
{
    /// <summary>
    /// The string and numeric versions are separate fields and are not derived from each other.
    /// </summary>
    public static string client_ver_string = "1.00.32";
    public static int client_ver = 10032;

    /// <summary>
    /// 最新バージョン
    /// </summary>
    public static int releaced_client_ver = 0;

    /// <summary>
    /// デバッグ実行フラグ
    /// </summary>
    public static bool is_debug_mode = false;

    /// <summary>
    /// ドメイン
    /// </summary>
    public static string host_dev = "203.0.113.10/";

    public static string host = "203.0.113.20/";

    /// <summary>
    /// CDNドメイン
    /// </summary>
    public static string host_cdn = "cdn.game-server.example/";

    /// <summary>
    /// Basic認証情報
    /// </summary>
    public static string ba = "BASIC_AUTH_USER:BASIC_AUTH_PASSWORD@";


    //API送信時のWait間隔（秒）
    public static float waitConnectingSeconds = 3.0F;

    //API送信時の失敗許可回数
    public static int retryCount = 2;

    //オフライン判定までの時間 
    public static float timeoutSeconds = 5.0F;

    //プレゼントボックスの保持期間
    public static int presentDeleteDays = 70;

    //お知らせボックスの保持数(10件単位で読み込むので10の倍数にしてください)
    public static int keepReadedNewsMax = 200;

    /// <summary>
    /// 新しいか
    /// </summary>
    /// <returns></returns>
    public static bool IsVersionNew()
    {
        // With releaced_client_ver still 0, any positive client_ver is new; for example 10032 > 0
        // gives true.
        return client_ver > releaced_client_ver;
    }

    public static bool IsVersionSameAsReleaseVersion() {
        // Equal versions count as not new, so GetHostWebView returns host for them.
        return client_ver == releaced_client_ver;
    }

    /// <summary>
    /// ホスト取得
    /// </summary>
    /// <returns></returns>
    public static string GetHostWebView()
    {
        // Example: with releaced_client_ver at 0 and client_ver 10032 it returns host_dev. Once
        // the released version is 10032 or higher, it returns host.
        if (IsVersionNew())
        {
            return host_dev;
        } 
        else 
        {
            return host;
        }
    }

    public static string GetHostCDN() {
        // The CDN host does not depend on the version checks.
        return host_cdn;
    }
}
