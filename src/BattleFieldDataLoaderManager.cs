/*
 * Loads and holds battle background asset bundles by id, downloading them from the CDN through the
 * Unity cache. Each public per-id method first maps the id to its paired neighbour, so load,
 * unload and lookup agree on the stored id. LoadAb reports completion through a callback, and
 * GetObject then reads from the held bundle. LoadAllAb and IsExistFiles walk every quest's
 * background id to prefill or check the cache without keeping bundles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleFieldDataLoaderManager : MonoBehaviour
{
	public static BattleFieldDataLoaderManager Instance
	{
		get
		{
			return BattleFieldDataLoaderManager.instance;
		}
	}

	private void Awake()
	{
		BattleFieldDataLoaderManager.instance = this;
	}

	public void LoadAb(int _id, Action<int> on_finish)
	{
		// Even ids step down and odd ids step up: 4 becomes 3, 3 becomes 4, 1 becomes 2, and 0
		// becomes -1, which the next check rejects.
		if (_id % 2 == 0)
		{
			_id--;
		}
		else
		{
			_id++;
		}
		if (0 >= _id)
		{
			return;
		}
		base.StartCoroutine(this.loadAssetBundle(_id, on_finish));
	}

	private IEnumerator loadAssetBundle(int _id, Action<int> on_finish)
	{
		this.is_load_error = false;
		BattleFieldDataLoaderManager.AbData data = this.ab_list.Find((BattleFieldDataLoaderManager.AbData e) => e.id == _id);
		if (data != null)
		{
			// A live bundle that is already held is reused and the callback fires at once; an
			// entry whose bundle is gone is dropped and reloaded.
			if (null != data.ab)
			{
				if (on_finish != null)
				{
					on_finish(_id);
				}
				yield break;
			}
			this.ab_list.Remove(data);
		}
		data = new BattleFieldDataLoaderManager.AbData();
		data.id = _id;
		while (!Caching.ready)
		{
			yield return null;
		}
		string imageUrl = this.GetUrl(_id);
		int version = this.GetVersion(_id);
		WWW www = WWW.LoadFromCacheOrDownload(imageUrl, version);
		yield return www;
		if (www.error == null)
		{
			data.ab = www.assetBundle;
		}
		// A failed download is not added to ab_list, but on_finish still runs, so callers learn of
		// a failure when GetObject returns null.
		if (data.ab != null)
		{
			Debug.Log(string.Format("Battle BG AssetBundle [id={0}] is loaded.", data.id));
			this.ab_list.Add(data);
		}
		if (on_finish != null)
		{
			on_finish(_id);
		}
		yield break;
	}

	public void UnloadAb(int _id)
	{
		if (_id % 2 == 0)
		{
			_id--;
		}
		else
		{
			_id++;
		}
		if (0 >= _id)
		{
			return;
		}
		BattleFieldDataLoaderManager.AbData abData = this.ab_list.Find((BattleFieldDataLoaderManager.AbData e) => e.id == _id);
		if (abData != null)
		{
			// Unload(false) frees the bundle but leaves objects already loaded from it alive.
			abData.ab.Unload(false);
			abData.ab = null;
			this.ab_list.Remove(abData);
			Debug.Log(string.Format("Battle BG AssetBundle [id={0}] is unloaded.", abData.id));
		}
		return;
	}

	public UnityEngine.Object GetObject(int _id)
	{
		if (_id % 2 == 0)
		{
			_id--;
		}
		else
		{
			_id++;
		}
		if (0 >= _id)
		{
			return null;
		}
		UnityEngine.Object result = null;
		BattleFieldDataLoaderManager.AbData abData = this.ab_list.Find((BattleFieldDataLoaderManager.AbData e) => e.id == _id);
		if (abData != null && null != abData.ab)
		{
			// The asset inside the bundle shares the bundle's base name, for example BgBattle_03
			// for id 3.
			result = abData.ab.Load(this.ab_filename + _id.ToString("d2"));
		}
		return result;
	}

	private string GetUrl(int _id)
	{
		string text = AssetBundleManager.Instance.getCdnUrl();
		// The version also appears in the file name: id 3 at version 2 gives the CDN base plus
		// battle_field/BgBattle_03_2.unity3d.
		text = text + this.ab_foldername + this.ab_filename + _id.ToString("d2") + "_" + this.GetVersion(_id) + ".unity3d";
		return text;
	}

	private int GetVersion(int _id)
	{
		return AssetBundleManager.getVersion(this.ab_filename + _id.ToString("d2"));
	}

	public int GetAssetBundleItemCount()
	{
		// Fixed count, not derived from ab_list or from quest data.
		return 26;
	}

	public bool IsExistFiles()
	{
		bool result = true;
		string[] ids = QuestData.getIds();
		foreach (string id in ids)
		{
			QuestData.Row rowData = QuestData.getRowData(id);
			if (!Caching.IsVersionCached(this.GetUrl(rowData.bg_id), this.GetVersion(rowData.bg_id)))
			{
				result = false;
				break;
			}
		}
		return result;
	}

	public IEnumerator LoadAllAb(Action _on_loaded_one = null)
	{
		this.is_load_error = false;
		string[] quest_ids = QuestData.getIds();
		while (!Caching.ready)
		{
			yield return null;
		}
		foreach (string q_id in quest_ids)
		{
			QuestData.Row quest_data = QuestData.getRowData(q_id);
			if (!Caching.IsVersionCached(this.GetUrl(quest_data.bg_id), this.GetVersion(quest_data.bg_id)))
			{
				AssetBundleManager.IsApplyAssetbundle = true;
				// Downloads each missing bundle into the cache and unloads it right away; the
				// first error stops the whole pass with is_load_error set.
				WWW www = WWW.LoadFromCacheOrDownload(this.GetUrl(quest_data.bg_id), this.GetVersion(quest_data.bg_id));
				yield return www;
				if (www.error != null)
				{
					Debug.LogWarning(string.Format("Battle BG AssetBundle {0} is not found.", this.GetUrl(quest_data.bg_id)));
					this.is_load_error = true;
					yield break;
				}
				Debug.Log(string.Format("Battle BG AssetBundle {0} is loaded.", this.GetUrl(quest_data.bg_id)));
				AssetBundle ab = www.assetBundle;
				if (null != ab)
				{
					ab.Unload(false);
				}
				if (_on_loaded_one != null)
				{
					_on_loaded_one();
				}
			}
		}
		yield break;
	}

	private static BattleFieldDataLoaderManager instance;

	public bool is_load_error;

	private string ab_foldername = "battle_field/";

	private string ab_filename = "BgBattle_";

	private List<BattleFieldDataLoaderManager.AbData> ab_list = new List<BattleFieldDataLoaderManager.AbData>();

	private class AbData
	{
		public int id = -1;

		public AssetBundle ab;
	}
}
