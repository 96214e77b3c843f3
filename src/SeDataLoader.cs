/*
 * Configures an AssetBundleLoader for the se_data bundle, exposes it as a static singleton, and
 * builds its URL from the local asset root rather than the CDN.
 */
using UnityEngine;

//============================================================
// SEデータローダー管理クラス
//============================================================
public class SeDataLoader : AssetBundleLoader
{
#region 変数
	[SerializeField] 
	private string ab_foldername = "se/";
	private string ab_filename = "se_data";

	private static SeDataLoader instance = null;
#endregion

//////////////////////////////////////////////////
// staticなメンバ
//////////////////////////////////////////////////
	public static SeDataLoader Instance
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
		// Set before base.Awake so the name is in place when the base class initializes.
		filename = ab_filename;
		base.Awake();
	}

	public override string GetUrl()
	{
		string ab_url = AssetBundleManager.Instance.getLocalUrl();
		// With version 2 this gives the local root followed by "se/se_data_2.unity3d".
		ab_url = ab_url + ab_foldername
							+ ab_filename + "_" + GetVersion() + ".unity3d";

		return ab_url;
	}

	public override int GetVersion()
	{
		return AssetBundleManager.getVersion(ab_filename);
	}

}
