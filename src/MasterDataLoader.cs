/*
 * Configures an AssetBundleLoader for the master_data bundle, fetched from the CDN, and registers
 * the instance as a static singleton in Awake.
 */
using UnityEngine;

//============================================================
// マスターデータローダー管理クラス
//============================================================
public class MasterDataLoader : AssetBundleLoader
{
#region 変数
	[SerializeField]
	private string ab_foldername = "master_db/";
	private string ab_filename = "master_data";

	private static MasterDataLoader instance = null;
#endregion

//////////////////////////////////////////////////
// staticなメンバ
//////////////////////////////////////////////////
	public static MasterDataLoader Instance
	{
		get {
			return instance;
		}
	}


//////////////////////////////////////////////////
// 共通
//////////////////////////////////////////////////
	protected override void Awake()
	{
		instance = this;
		// filename is assigned before base.Awake runs, so it is already set when the base class
		// initializes.
		filename = ab_filename;
		base.Awake();
	}

	public override string GetUrl()
	{
		string ab_url = AssetBundleManager.Instance.getCdnUrl();
		// With version 5 this gives the CDN root followed by "master_db/master_data_5.unity3d".
		// The folder is serialized and can be changed in the Inspector.
		ab_url = ab_url + ab_foldername
							+ ab_filename + "_" + GetVersion() + ".unity3d";
		return ab_url;
	}

	public override int GetVersion()
	{
		return AssetBundleManager.getVersion(ab_filename);
	}
}
