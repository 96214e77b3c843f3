using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//============================================================
// カードデータローダー管理クラス
//============================================================
public class CardDataLoaderManager : MonoBehaviour
{
	#region 変数
	private bool loading = false;
	private string ab_foldername = "card/";
	private string ab_filename = "card_";

	List<AssetBundle> loaded_list = new List<AssetBundle>();

	public bool is_load_error = false;

	private static CardDataLoaderManager instance = null;
	#endregion

	//////////////////////////////////////////////////
	// staticなメンバ
	//////////////////////////////////////////////////
	public static CardDataLoaderManager Instance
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

	public bool IsLoading
	{
		get { return loading; }
	}
	
	public void GetTexture(string _spr_name, Action<Texture> _callback, bool autorelease = true)
	{
		StartCoroutine(GetTextureCoroutine(_spr_name, _callback, autorelease));
	}
	
	private IEnumerator GetTextureCoroutine(string _spr_name, Action<Texture> _callback, bool autorelease)
	{
		while(loading)
		{
			yield return null;
		}

		loading = true;

		//============================================================
		// ローディング処理
		//============================================================
		string texName = _spr_name;
		loaded_list.RemoveAll(
			delegate (AssetBundle ab) 
			{ 
				return ab == null;
			}
		);
		AssetBundle asset = loaded_list.Find(
			delegate (AssetBundle ab) 
			{ 
				return ab.Contains(texName); 
			}
		);
		if(asset == null)
		{
			string url = GetUrl(_spr_name);

			int version = GetVersion(_spr_name);

			if(!Caching.IsVersionCached(GetUrl(_spr_name), GetVersion(_spr_name)))
			{
				Debug.Log("++++++++++++++Card AssetBundle " + string.Format("{0} is not cached.",_spr_name));
			}
			else
			{
				Debug.Log("++++++++++++++Card AssetBundle " + string.Format("{0} is cached.",_spr_name));
			}
			
			WWW www = WWW.LoadFromCacheOrDownload(url, version);
			yield return www;

			if(www.error == null)
			{
				asset = www.assetBundle;
			}

			if(asset != null)
			{
				Debug.Log("Card AssetBundle " + string.Format("{0} is loaded.",_spr_name));
				loaded_list.Add(asset);
			}
			else
			{
				Debug.LogWarning("Card AssetBundle " + string.Format("{0} is not found.",_spr_name));
			}
		}

		if(asset)
		{
			_callback.Invoke(asset.Load(texName) as Texture);

#if true
			if(autorelease)
			{
				loaded_list.Remove(asset);
				asset.Unload(false);
			}
#endif
		}
		else
		{
			_callback.Invoke(null);
		}
		loading = false;
		yield break;
	}

	public void UnloadCardSet()
	{
		StartCoroutine(IEnums.WaitFlag(new Func<bool>(() => !IsLoading), () => 
		{
			loaded_list.ForEach(ab => ab.Unload(false));
			loaded_list.Clear();
		}, false));
	}





	// AssetBundle
	private string GetUrl(string _spr_name)
	{
		string url = AssetBundleManager.Instance.getCdnUrl();
		string[] arg = _spr_name.Split('_');
		if(arg[0] == "card" && (arg[1] == "sw" || arg[1] == "ar" || arg[1] == "sh" || arg[1] == "he"))
		{
			url = url + ab_foldername + GetAbNameFromSpriteName(_spr_name) + "_" + GetVersion(_spr_name) + ".unity3d";
		}
		else if(arg[0] == "card" && (arg[1] == "blacksmith" || arg[1] == "catalyst"))
		{
			url = url + ab_foldername + GetAbNameFromSpriteName(_spr_name) + "_" + GetVersion(_spr_name) + ".unity3d";
		}
		else if(arg[0] == "card" && (arg[1] == "illust" || arg[1] == "illustBG" || arg[1] == "bg" || arg[1] == "frame"))
		{
			url = url + ab_foldername + GetAbNameFromSpriteName(_spr_name) + "_" + GetVersion(_spr_name) + ".unity3d";
		}
		else if(arg[0] == "icon")
		{
			url = url + ab_foldername + GetAbNameFromSpriteName(_spr_name) + "_" + GetVersion(_spr_name) + ".unity3d";
		}
		else
		{
			url = url + ab_foldername + GetAbNameFromSpriteName(_spr_name) + "_" + GetVersion(_spr_name) + ".unity3d";
		}
		return url;
	}

	private int GetVersion(string _spr_name)
	{
		return AssetBundleManager.getVersion(GetAbNameFromSpriteName(_spr_name));
	}


	private string GetAbNameFromSpriteName(string _spr_name)
	{
		string ab_name = string.Empty;
		string[] arg = _spr_name.Split('_');
		if(arg[0] == "card" && (arg[1] == "sw" || arg[1] == "ar" || arg[1] == "sh" || arg[1] == "he"))
		{
			ab_name = ab_filename + arg[2];
		}
		else if(arg[0] == "card" && (arg[1] == "blacksmith" || arg[1] == "catalyst"))
		{
			ab_name = _spr_name;
		}
		else if(arg[0] == "card" && (arg[1] == "illust" || arg[1] == "illustBG" || arg[1] == "bg" || arg[1] == "frame"))
		{
			ab_name = ab_filename + "illust";
		}
		else if(arg[0] == "icon")
		{
			ab_name = ab_filename + "icon";
		}
		else
		{
			ab_name = ab_filename + "other";
		}
		
		return ab_name;
	}






#if true
	public int GetAssetBundleItemCount_1st()
	{
		return 128 + 1;
	}
	
	public int GetAssetBundleItemCount_2nd()
	{
		return 105;
	}
	
	public bool IsExistFiles()
	{
		bool is_exist_files = true;

		int[] item_ids = ItemData.getIds();
		foreach(int item_id in item_ids)
		{
			ItemData.ITEM_KIND kind = ItemData.IdToKind(item_id);
			if(kind == ItemData.ITEM_KIND.EQ_WEAPON || kind == ItemData.ITEM_KIND.EQ_ARMOR || kind == ItemData.ITEM_KIND.EQ_SHIELD || kind == ItemData.ITEM_KIND.EQ_HELM)
			{
				ItemData.Row item_data = ItemData.getRowData(item_id);

				if(item_data.get_timing == 0)
				{
					string[] split_name = item_data.icon_spr_name.Split('_');
					if(split_name[0] == "sw" || split_name[0] == "ar" || split_name[0] == "sh" || split_name[0] == "he" || split_name[0] == "blacksmith" || split_name[0] == "catalyst")
					{
						string name = ab_filename + item_data.icon_spr_name;
						if(!Caching.IsVersionCached(GetUrl(name), GetVersion(name)))
						{
							is_exist_files = false;
							break;
						}
					}
				}
			}
		}

		{
			string name = ab_filename + "illust";
			if(is_exist_files)
			{
				if(!Caching.IsVersionCached(GetUrl(name), GetVersion(name)))
				{
					is_exist_files = false;
				}
			}
		}
		
		{
			string name = ab_filename + "icon";
			if(is_exist_files)
			{
				if(!Caching.IsVersionCached(GetUrl(name), GetVersion(name)))
				{
					is_exist_files = false;
				}
			}
		}
		
		{
			string name = ab_filename + "other";
			if(is_exist_files)
			{
				if(!Caching.IsVersionCached(GetUrl(name), GetVersion(name)))
				{
					is_exist_files = false;
				}
			}
		}
		
		return is_exist_files;
	}
	
	
	public IEnumerator LoadAllAb(Action _on_loaded_one = null)
	{
		int all_count = 0;
		is_load_error = false;
		int[] item_ids = ItemData.getIds();

		while(!Caching.ready)
		{
			yield return null;
		}

		foreach(int item_id in item_ids)
		{
			ItemData.ITEM_KIND kind = ItemData.IdToKind(item_id);
			if(kind == ItemData.ITEM_KIND.EQ_WEAPON || kind == ItemData.ITEM_KIND.EQ_ARMOR || kind == ItemData.ITEM_KIND.EQ_SHIELD || kind == ItemData.ITEM_KIND.EQ_HELM)
			{
				ItemData.Row item_data = ItemData.getRowData(item_id);

				if(item_data.get_timing == 0)
				{
					string[] split_name = item_data.icon_spr_name.Split('_');
					if(split_name[0] == "sw" || split_name[0] == "ar" || split_name[0] == "sh" || split_name[0] == "he" || split_name[0] == "blacksmith" || split_name[0] == "catalyst")
					{
						string name = ab_filename + item_data.icon_spr_name;
						if(!Caching.IsVersionCached(GetUrl(name), GetVersion(name)))
						{
							// プログレスアニメーションチェック用
							AssetBundleManager.IsApplyAssetbundle = true;
							
							WWW www = WWW.LoadFromCacheOrDownload(GetUrl(name), GetVersion(name));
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
								
								Debug.Log("Loaded AssetBundle = " + name);
								all_count++;
							}
							else
							{
								is_load_error = true;
								yield break;
							}
							
						}
						
					}
				}
				
			}
		}

		
		// カードのテクスチャなし用テクスチャ
		{
			string name = ab_filename + "illust";

			if(!Caching.IsVersionCached(GetUrl(name), GetVersion(name)))
			{
				// プログレスアニメーションチェック用
				AssetBundleManager.IsApplyAssetbundle = true;
				
				WWW www = WWW.LoadFromCacheOrDownload(GetUrl(name), GetVersion(name));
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
					
					Debug.Log("Loaded AssetBundle = illust");
					all_count++;
				}
				else
				{
					is_load_error = true;
					yield break;
				}
				
			}
		}

		{
			string name = ab_filename + "icon";

			if(!Caching.IsVersionCached(GetUrl(name), GetVersion(name)))
			{
				// プログレスアニメーションチェック用
				AssetBundleManager.IsApplyAssetbundle = true;
				
				WWW www = WWW.LoadFromCacheOrDownload(GetUrl(name), GetVersion(name));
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
					
					Debug.Log("Loaded AssetBundle = icon");
					all_count++;
				}
				else
				{
					is_load_error = true;
					yield break;
				}
				
			}
		}
		
		{
			string name = ab_filename + "other";
			
			WWW www = WWW.LoadFromCacheOrDownload(GetUrl(name), GetVersion(name));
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
				
				Debug.Log("Loaded AssetBundle = other");
				all_count++;
			}
			else
			{
				is_load_error = true;
				yield break;
			}
		}

		Debug.LogWarning("all_count="+all_count);
	}



	///////////////////////////////////////////////////
	// 2nd AssetBundleの情報取得
	///////////////////////////////////////////////////
	public bool IsExist2ndFiles()
	{
		bool is_exist_files = true;

		int[] item_ids = ItemData.getIds();
		foreach(int item_id in item_ids)
		{
			ItemData.ITEM_KIND kind = ItemData.IdToKind(item_id);
			if(kind == ItemData.ITEM_KIND.EQ_WEAPON || kind == ItemData.ITEM_KIND.EQ_ARMOR || kind == ItemData.ITEM_KIND.EQ_SHIELD || kind == ItemData.ITEM_KIND.EQ_HELM)
			{
				ItemData.Row item_data = ItemData.getRowData(item_id);

				if(item_data.get_timing != 0 && item_data.get_timing != 100)
				{
					string[] split_name = item_data.icon_spr_name.Split('_');
					if(split_name[0] == "sw" || split_name[0] == "ar" || split_name[0] == "sh" || split_name[0] == "he" || split_name[0] == "blacksmith" || split_name[0] == "catalyst")
					{
						string name = ab_filename + item_data.icon_spr_name;
						if(!Caching.IsVersionCached(GetUrl(name), GetVersion(name)))
						{
							is_exist_files = false;
							break;
						}
					}
				}

			}
		}
		
		return is_exist_files;
	}

	public IEnumerator Load2ndAllAb(Action _on_loaded_one = null)
	{
		int all_count = 0;
		is_load_error = false;
		int[] item_ids = ItemData.getIds();

		while(!Caching.ready)
		{
			yield return null;
		}

		foreach(int item_id in item_ids)
		{
			ItemData.ITEM_KIND kind = ItemData.IdToKind(item_id);
			if(kind == ItemData.ITEM_KIND.EQ_WEAPON || kind == ItemData.ITEM_KIND.EQ_ARMOR || kind == ItemData.ITEM_KIND.EQ_SHIELD || kind == ItemData.ITEM_KIND.EQ_HELM)
			{
				ItemData.Row item_data = ItemData.getRowData(item_id);

				if(item_data.get_timing != 0 && item_data.get_timing != 100)
				{
					string[] split_name = item_data.icon_spr_name.Split('_');
					if(split_name[0] == "sw" || split_name[0] == "ar" || split_name[0] == "sh" || split_name[0] == "he" || split_name[0] == "blacksmith" || split_name[0] == "catalyst")
					{
						string name = ab_filename + item_data.icon_spr_name;
						if(!Caching.IsVersionCached(GetUrl(name), GetVersion(name)))
						{
							// プログレスアニメーションチェック用
							AssetBundleManager.IsApplyAssetbundle = true;
							
							WWW www = WWW.LoadFromCacheOrDownload(GetUrl(name), GetVersion(name));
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

								Debug.Log("Loaded AssetBundle = " + name);
								all_count++;
							}
							else
							{
								is_load_error = true;
								yield break;
							}
						}
					}
				}
				
			}
		}
		
		Debug.LogWarning("all_count="+all_count);
	}

#endif
}
