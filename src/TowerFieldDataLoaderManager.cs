/*
 * Downloads into Unity's cache the tower background asset bundle of each quest's bg_id.
 * IsExistFiles reports whether every one is cached at its current version; LoadAllAb fetches only
 * the missing ones, calls _on_loaded_one after each and stops at the first error.
 */
using System;
using System.Collections;
using UnityEngine;

//============================================================
// 塔BGデータローダー管理クラス
// クエストの背景(bg_id)ごとの塔BGアセットバンドルをキャッシュに読み込む
//============================================================
public class TowerFieldDataLoaderManager : MonoBehaviour
{
	private static TowerFieldDataLoaderManager instance;

	public bool is_load_error;

	private string ab_foldername = "tower_field/";

	private string ab_filename = "BgTower_";

	public static TowerFieldDataLoaderManager Instance
	{
		get
		{
			return instance;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	private string GetUrl(int _id)
	{
		string text = AssetBundleManager.Instance.getCdnUrl();
		// For id 3 this gives the CDN base + "tower_field/BgTower_03_" + version + ".unity3d"; the
		// same version is passed to the cache checks.
		text = text + this.ab_foldername + this.ab_filename + _id.ToString("d2") + "_" + this.GetVersion(_id) + ".unity3d";
		return text;
	}

	private int GetVersion(int _id)
	{
		return AssetBundleManager.getVersion(this.ab_filename + _id.ToString("d2"));
	}

	public int GetAssetBundleItemCount()
	{
		return 26;
	}

	public bool IsExistFiles()
	{
		foreach (QuestData.Row quest_data in QuestData.getRows())
		{
			if (!Caching.IsVersionCached(this.GetUrl(quest_data.bg_id), this.GetVersion(quest_data.bg_id)))
			{
				return false;
			}
		}
		return true;
	}

	public IEnumerator LoadAllAb(Action _on_loaded_one = null)
	{
		this.is_load_error = false;
		// Cache queries and downloads wait until the cache system is ready.
		while (!Caching.ready)
		{
			yield return null;
		}
		foreach (QuestData.Row quest_data in QuestData.getRows())
		{
			if (!Caching.IsVersionCached(this.GetUrl(quest_data.bg_id), this.GetVersion(quest_data.bg_id)))
			{
				AssetBundleManager.IsApplyAssetbundle = true;
				WWW www = WWW.LoadFromCacheOrDownload(this.GetUrl(quest_data.bg_id), this.GetVersion(quest_data.bg_id));
				yield return www;
				if (www.error != null)
				{
					Debug.LogWarning(string.Format("Tower BG AssetBundle {0} is not found.", this.GetUrl(quest_data.bg_id)));
					this.is_load_error = true;
					// The remaining bundles are not fetched; callers read is_load_error.
					yield break;
				}
				AssetBundle ab = www.assetBundle;
				if (null != ab)
				{
					// Unload(false) frees the loaded bundle while the cached file stays, which is
					// all this step needs.
					ab.Unload(false);
				}
				if (_on_loaded_one != null)
				{
					_on_loaded_one();
				}
			}
		}
	}
}
