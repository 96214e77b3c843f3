/*
 * Wraps one asset bundle download in a component. A subclass supplies the URL and version, and
 * LoadAB starts a coroutine that waits for the cache, hands the download to a temporary
 * LoadFromWWW component and polls it. UnloadAB releases the bundle. Callers poll IsLoaded, IsError
 * and IsUnLoaded rather than receiving callbacks.
 */
using System.Collections;
using UnityEngine;

public class AssetBundleLoader : MonoBehaviour
{
	protected virtual void Awake()
	{
		this.is_loading = false;
		this.is_loaded = false;
	}

	public virtual string GetUrl()
	{
		return string.Empty;
	}

	public virtual int GetVersion()
	{
		return 1;
	}

	public bool IsLoaded
	{
		get
		{
			// Reading IsLoaded also resyncs state: with no bundle held it forces loaded to false
			// and unloaded to true, even while a load is still running.
			if (null == this.ab)
			{
				this.is_loaded = false;
				this.is_unloaded = true;
			}
			return this.is_loaded;
		}
	}

	public bool IsUnLoaded
	{
		get
		{
			return this.is_unloaded;
		}
	}

	public bool IsError
	{
		get
		{
			return this.is_error;
		}
	}

	public void LoadAB()
	{
		// Repeat calls are ignored while a load runs or after a success; after an error a new load
		// may start.
		if (!this.is_loading && !this.is_loaded)
		{
			base.StartCoroutine(this.loadAssetBundle());
		}
	}

	private IEnumerator loadAssetBundle()
	{
		this.is_loading = true;
		this.is_error = false;
		while (!Caching.ready)
		{
			yield return null;
		}
		string url = this.GetUrl();
		int version = this.GetVersion();
		LoadFromWWW lfw = base.gameObject.AddComponent("LoadFromWWW") as LoadFromWWW;
		lfw.LoadFromCacheOrDownload(url, version, false, NwConfig.retryCount);
		// Polls until the helper yields a bundle or flags an error, and the helper is destroyed
		// right after.
		while (lfw.www_assetbundle == null && !lfw.is_error)
		{
			yield return null;
		}
		this.ab = lfw.www_assetbundle;
		UnityEngine.Object.Destroy(lfw);
		if (this.ab != null)
		{
			this.is_loaded = true;
			this.is_unloaded = false;
			Debug.Log(string.Format("AssetBundle [{0}] is loaded.", this.filename));
		}
		else
		{
			this.is_error = true;
			this.is_loaded = false;
			this.is_unloaded = true;
			Debug.Log(string.Format("AssetBundle [{0}] is loaded error.", this.filename));
		}
		this.is_loading = false;
		yield break;
	}

	public void UnloadAB()
	{
		// Cleared first so that a caller waiting on IsUnLoaded keeps waiting until the coroutine
		// below has finished.
		this.is_unloaded = false;
		base.StartCoroutine(this._unload_asset_bundle());
	}

	private IEnumerator _unload_asset_bundle()
	{
		// Waits out any load in progress so that the bundle it produces is the one unloaded;
		// Unload(true) also destroys objects already loaded from it.
		while (this.is_loading)
		{
			yield return null;
		}
		if (this.ab != null)
		{
			this.ab.Unload(true);
			this.ab = null;
			Debug.Log(string.Format("AssetBundle [{0}] is unloaded.", this.filename));
		}
		this.is_loaded = false;
		this.is_unloaded = true;
		yield break;
	}

	public UnityEngine.Object GetObject(string object_name)
	{
		UnityEngine.Object result = null;
		if (null != this.ab)
		{
			result = this.ab.Load(object_name);
		}
		return result;
	}

	private bool is_loading;

	private bool is_loaded;

	protected bool is_unloaded;

	protected bool is_error;

	protected string filename = string.Empty;

	public AssetBundle ab;
}
