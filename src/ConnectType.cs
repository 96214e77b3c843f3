/// <summary>
/// 通信要求の結果. NwCmdBase.NwCmdRequestResult から変換して使う.
/// </summary>
public enum ConnectType
{
	SUCCESS = (int)NwCmdBase.NwCmdRequestResult.Requested,
}
