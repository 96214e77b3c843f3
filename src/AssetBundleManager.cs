/*
 * Coordinates first-run asset bundle downloads. It builds per-platform CDN and local base URLs,
 * looks up bundle versions from a shared list, and checks or fills the cache for the master data
 * bundle and the BGM bundles. Load1stFiles is a coroutine that drives each loader through its
 * unload, load and poll cycle in turn and reports failure through is_load_error. Instance is set
 * in Awake, so it is null before that runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleManager : MonoBehaviour
{
	public bool is_load_error;

	public static AssetBundleManager Instance
	{
		get
		{
			return AssetBundleManager.instance;
		}
	}

	/// <summary>
	/// Names missing from version_list get version 1, which matches the loaders' default.
	/// </summary>
	public static int getVersion(string _name)
	{
		int result = 1;
		AssetBundleManager.VersionInfo versionInfo = AssetBundleManager.version_list.Find((AssetBundleManager.VersionInfo e) => e.name == _name);
		if (versionInfo != null)
		{
			result = versionInfo.ver;
		}
		return result;
	}

	private void Awake()
	{
		instance = this;
		// Seconds a cached bundle may go unused before the cache may evict it; this value is 30
		// days.
		Caching.expirationDelay = 2592000;
	}

	public string getCdnUrl()
	{
		string text = this.getPlatform();
		string text2 = string.Empty;
		if (NwConfig.IsVersionNew())
		{
			text2 = "http://" + NwConfig.GetHostCDN() + "AssetBundle/" + text;
		}
		else
		{
			text2 = "http://" + NwConfig.GetHostCDN() + "AssetBundle/" + text;
		}
		return text2;
	}

	public string getLocalUrl()
	{
		string text = this.getPlatform();
		string text2 = "file://" + Application.streamingAssetsPath + "/AssetBundle/" + text;
		return text2;
	}

	private string getPlatform()
	{
		string result = "android/";
		// Only the iOS player and the macOS editor map to the ios folder, and every other platform
		// uses android.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
		{
			result = "ios/";
		}
		return result;
	}

	public bool IsExist1stFiles()
	{
		bool flag = true;
		if (!Caching.IsVersionCached(MasterDataLoader.Instance.GetUrl(), MasterDataLoader.Instance.GetVersion()))
		{
			Debug.Log("Assetbundle version:MasterData:" + MasterDataLoader.Instance.GetVersion());
			flag = false;
		}
		// Checks BGM ids from 2 up to bgm_name.Length; for example, a length of 5 checks ids 2, 3,
		// 4 and 5, and the loop stops at the first one that is not cached.
		for (int i = 1; i < BgmDataLoaderManager.bgm_name.Length; i++)
		{
			if (flag && !Caching.IsVersionCached(BgmDataLoaderManager.Instance.GetUrl(i + 1), BgmDataLoaderManager.Instance.GetVersion(i + 1)))
			{
				Debug.Log(string.Concat(new object[]
				{
					"Assetbundle version:BgmData:ID=",
					(i + 1).ToString("d2"),
					", Ver=",
					BgmDataLoaderManager.Instance.GetVersion(i + 1)
				}));
				flag = false;
				break;
			}
		}
		Debug.Log("Assetbundle.IsExist1stFiles:" + flag);
		return flag;
	}

	public IEnumerator Load1stFiles(Action _on_loaded_one = null)
	{
		this.is_load_error = false;
		// Master data is fetched only when its exact URL and version are not cached; a cached copy
		// goes straight to the callback.
		if (!Caching.IsVersionCached(MasterDataLoader.Instance.GetUrl(), MasterDataLoader.Instance.GetVersion()))
		{
			Debug.Log("Loading Master Data ... ");
			AssetBundleManager.IsApplyAssetbundle = true;
			MasterDataLoader.Instance.UnloadAB();
			while (!MasterDataLoader.Instance.IsUnLoaded)
			{
				yield return null;
			}
			MasterDataLoader.Instance.LoadAB();
			while (!MasterDataLoader.Instance.IsLoaded && !MasterDataLoader.Instance.IsError)
			{
				yield return null;
			}
			if (MasterDataLoader.Instance.IsError)
			{
				this.is_load_error = true;
				yield break;
			}
		}
		// The callback fires once for the master data step, even when nothing was downloaded, and
		// once more for each BGM bundle fetched.
		if (_on_loaded_one != null)
		{
			_on_loaded_one();
		}
		for (int i = 1; i < BgmDataLoaderManager.bgm_name.Length; i++)
		{
			if (!Caching.IsVersionCached(BgmDataLoaderManager.Instance.GetUrl(i + 1), BgmDataLoaderManager.Instance.GetVersion(i + 1)))
			{
				Debug.Log("Loading BGM Data ... BGM" + (i + 1).ToString("d"));
				AssetBundleManager.IsApplyAssetbundle = true;
				// Each BGM bundle is unloaded before and after its load, so this loop only fills
				// the cache and leaves no bundle held in memory.
				BgmDataLoaderManager.Instance.UnloadAB(i + 1);
				while (!BgmDataLoaderManager.Instance.IsUnLoaded(i + 1))
				{
					yield return null;
				}
				yield return base.StartCoroutine(BgmDataLoaderManager.Instance.Load(i + 1));
				if (BgmDataLoaderManager.Instance.IsError(i + 1))
				{
					this.is_load_error = true;
					yield break;
				}
				if (_on_loaded_one != null)
				{
					_on_loaded_one();
				}
				BgmDataLoaderManager.Instance.UnloadAB(i + 1);
				while (!BgmDataLoaderManager.Instance.IsUnLoaded(i + 1))
				{
					yield return null;
				}
			}
		}
		yield return null;
		yield break;
	}

	public bool IsExist2ndFiles()
	{
		bool result = true;
		return result;
	}

	public IEnumerator Load2ndFiles(Action _on_loaded_one = null)
	{
		this.is_load_error = false;
		yield return null;
		yield break;
	}

	private static AssetBundleManager instance = null;

	public static bool IsApplyAssetbundle = false;

	public static List<AssetBundleManager.VersionInfo> version_list = new List<AssetBundleManager.VersionInfo>();

	public class VersionInfo
	{
		public string name = string.Empty;

		public int ver = 1;
	}
}
