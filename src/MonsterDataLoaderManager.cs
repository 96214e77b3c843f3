using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//============================================================
// モンスターデータローダー管理クラス
//============================================================
public class MonsterDataLoaderManager : MonoBehaviour
{
	#region 変数
	private string ab_foldername = "monster/";
	private string ab_name = "m_";

	List<AbData> ab_list = new List<AbData>();

	private static MonsterDataLoaderManager instance = null;

	public bool is_load_error = false;
#endregion

//////////////////////////////////////////////////
// staticなメンバ
//////////////////////////////////////////////////
	public static MonsterDataLoaderManager Instance
	{
		get {
			return instance;
		}
	}


//////////////////////////////////////////////////
// 共通
//////////////////////////////////////////////////
	void Awake()
	{
		instance = this;
	}

	public void LoadAb( string _id, Action<string> on_finish )
	{
		StartCoroutine(loadAssetBundle(_id, on_finish));
	}
	
	private IEnumerator loadAssetBundle( string _id, Action<string> on_finish )
	{
		is_load_error = false;
		AbData data = ab_list.Find(e => e.id == _id);
		if(null != data)
		{
			if(null != data.ab)
			{
				if( null != on_finish )
				{
					on_finish(_id);
				}
				yield break;
			}
			else
			{
				ab_list.Remove(data);
			}
		}

		data = new AbData();
		data.id = _id;
		
		
		while(!Caching.ready)
		{
			yield return null;
		}
		
		string url = GetUrl(_id);
		
		int version = GetVersion(_id);
		
		WWW www = WWW.LoadFromCacheOrDownload(url, version);
		yield return www;
		
		if(www.error == null)
		{
			data.ab = www.assetBundle;
		}
		
		if(data.ab != null)
		{
			Debug.Log("Monster AssetBundle " + string.Format("[id={0}] is loaded.",data.id ));
			ab_list.Add(data);
		}

		if( null != on_finish )
		{
			on_finish(_id);
		}
		
		yield break;
	}

	
	public void LoadAbEx( string _id, string _name, Action<Texture> on_finish )
	{
		StartCoroutine(loadAssetBundleEx(_id, _name, on_finish));
	}
	
	private IEnumerator loadAssetBundleEx( string _id, string _name, Action<Texture> on_finish )
	{
		is_load_error = false;

		AbData data = ab_list.Find(e => e.id == _id);
		if(null != data)
		{
			if(null != data.ab)
			{
				if( null != on_finish )
				{
					on_finish(GetObject(_id, _name) as Texture);
				}
				yield break;
			}
			else
			{
				ab_list.Remove(data);
			}
		}

		data = new AbData();
		data.id = _id;
		
		
		while(!Caching.ready)
		{
			yield return null;
		}
		
		string url = GetUrl(_id);
		
		int version = GetVersion(_id);
		
		WWW www = WWW.LoadFromCacheOrDownload(url, version);
		yield return www;
		
		if(www.error == null)
		{
			data.ab = www.assetBundle;
		}
		
		if(data.ab != null)
		{
			Debug.Log("Monster AssetBundle " + string.Format("[id={0}] is loaded.",data.id ));
			ab_list.Add(data);
		}

		if( null != on_finish )
		{
			on_finish(GetObject(_id, _name) as Texture);
		}
		
		yield break;
	}
	

	public void UnloadAb( string _id )
	{
		AbData data = ab_list.Find(e => e.id == _id);
		if(null != data)
		{
			data.ab.Unload(false);
			data.ab = null;
			ab_list.Remove(data);
			Debug.Log("Monster AssetBundle " + string.Format("[id={0}] is unloaded.",data.id ));
		}
	}
	
	public UnityEngine.Object GetObject( string _id, string _name )
	{
		UnityEngine.Object obj = null;
		AbData data = ab_list.Find(e => e.id == _id);
		if(null != data && null != data.ab)
		{
			obj = data.ab.Load(_name);
		}
		return obj;
	}
	
	private string GetUrl( string _id )
	{
		string g_name = _id.Replace("mob", string.Empty);
		string ab_url = AssetBundleManager.Instance.getCdnUrl();
		ab_url = ab_url + ab_foldername + ab_name + g_name + "_" + GetVersion(_id) + ".unity3d";
		return ab_url;
	}
	
	private int GetVersion( string _id )
	{
		string g_name = _id.Replace("mob", string.Empty);
		return AssetBundleManager.getVersion(ab_name + g_name);
	}





#if true
	public int GetAssetBundleItemCount()
	{
		return 78;
	}
	
	public bool IsExistFiles()
	{
		bool is_exist_files = true;
		
		string[] g_names = EnemyData.getGraphicNames();
		foreach(string g_name in g_names)
		{
			if(!Caching.IsVersionCached(GetUrl(g_name), GetVersion(g_name)))
			{
				is_exist_files = false;
				break;
			}
		}

		
		return is_exist_files;
	}
	
	public IEnumerator LoadAllAb(Action _on_loaded_one = null)
	{
		is_load_error = false;
		string[] g_names = EnemyData.getGraphicNames();
		
		while(!Caching.ready)
		{
			yield return null;
		}
		
		foreach(string g_name in g_names)
		{
			if(!Caching.IsVersionCached(GetUrl(g_name), GetVersion(g_name)))
			{
				// プログレスアニメーションチェック用
				AssetBundleManager.IsApplyAssetbundle = true;
				
				WWW www = WWW.LoadFromCacheOrDownload(GetUrl(g_name), GetVersion(g_name));
				yield return www;
				
				if(www.error == null)
				{
					AssetBundle ab = www.assetBundle;
					if(null != ab)
					{
						ab.Unload(false);
					}
					
					if(_on_loaded_one != null)
					{
						_on_loaded_one.Invoke();
					}
					
					Debug.Log("Loaded Monster AssetBundle = " + g_name);
				}
				else
				{
					is_load_error = true;
					yield break;
				}

			}
		}

	}

	private class AbData
	{
		public string id = string.Empty;
		public AssetBundle ab = null;
	}

#endif
	
}
