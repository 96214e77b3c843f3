/*
 * Holds one BgmDataLoader per entry of bgm_name and drives it by a 1-based id, where id n uses
 * index n-1 of bgm_name, bgm_intro_name and loader. Load creates the loader on first use and waits
 * for it to finish. The Is* queries, UnloadAB and the object getters pass straight through to that
 * loader. GetUrl builds the download path from the CDN root and a version looked up per bundle
 * name.
 */
using UnityEngine;
using System;
using System.Collections;

public class BgmDataLoaderManager : MonoBehaviour
{
	// AssetBundleフォルダ
	public static string ab_foldername = "bgm/";

	// AssetBundleファイル
	public static string ab_filename = "bgm";

	private static BgmDataLoaderManager instance = null;

	// ローダー
	public BgmDataLoader[] loader = null;

	// AssetBundleファイル名(前奏)
	public static string[] bgm_intro_name =
	{
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
	};

	// AssetBundleファイル名
	public static string[] bgm_name =
	{
		string.Empty,
		"bgm001",
		"bgm002",
		"bgm003",
		"bgm004",
		"bgm006",
		"bgm007",
	};

	public static BgmDataLoaderManager Instance 
	{
		get { 
			return instance;
		}	
	}

	void Awake()
	{
		instance = this;
		// One slot per bgm_name entry, so valid ids run from 1 to 7; any other id throws on the
		// array index.
		loader = new BgmDataLoader[bgm_name.Length];
	}

	// ロード
	public IEnumerator Load(int _id)
	{
		if(IsLoaded(_id))
		{
			yield break;
		}

		// An empty name, as at id 1, skips loading entirely, so the coroutine ends at once with no
		// loader created.
		if(false == string.IsNullOrEmpty(bgm_name[_id-1]))
		{
			if(null == loader[_id-1])
			{
				GameObject go = new GameObject("bgm"+_id);
				go.transform.parent = transform;
				loader[_id-1] = go.AddComponent<BgmDataLoader>().GetComponent<BgmDataLoader>();
			}
			loader[_id-1].Init(_id);

			loader[_id-1].LoadAB();

			// The loop ends on either outcome, so callers must check IsError after the yield.
			while(!IsLoaded(_id) && !IsError(_id))
			{
				yield return null;
			}
		}
	}

	// ロード完了しているか？
	public bool IsLoaded(int _id)
	{
		if(null != loader[_id-1])
		{
			return loader[_id-1].IsLoaded;
		}

		return false;
	}

	// エラーが発生しているか？
	public bool IsError(int _id)
	{
		if(null != loader[_id-1])
		{
			return loader[_id-1].IsError;
		}

		return false;
	}

	// アンロードしているか？
	public bool IsUnLoaded(int _id)
	{
		if(null != loader[_id-1])
		{
			return loader[_id-1].IsUnLoaded;
		}

		// With no loader created yet, the id counts as unloaded.
		return true;
	}

	// アンロード
	public void UnloadAB(int _id)
	{
		if(null != loader[_id-1])
		{
			loader[_id-1].UnloadAB();
		}
	}

	// オブジェクト取得
	public UnityEngine.Object GetObject(int _id)
	{
		if(null != loader[_id-1] && false == string.IsNullOrEmpty(bgm_name[_id-1]))
		{
			return loader[_id-1].GetObject(bgm_name[_id-1]);
		}

		return null;
	}

	// 前奏を含むオブジェクト取得
	public UnityEngine.Object GetIntroObject(int _id)
	{
		if(null != loader[_id-1] && false == string.IsNullOrEmpty(bgm_intro_name[_id-1]))
		{
			return loader[_id-1].GetObject(bgm_intro_name[_id-1]);
		}

		return null;
	}

	public string GetUrl(int _id)
	{
		string url = AssetBundleManager.Instance.getCdnUrl();
		// For id 2 with version 3 this gives the CDN root followed by "bgm/bgm001_3.unity3d".
		url = url + ab_foldername + bgm_name[_id-1] + "_" + GetVersion(_id) + ".unity3d";
		return url;
	}

	public int GetVersion(int _id)
	{
		return (AssetBundleManager.getVersion(bgm_name[_id-1]));
	}
}
