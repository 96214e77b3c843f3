/*
 * Downloads an asset bundle, or reads it from Unity's cache, into www_assetbundle, and retries a
 * failed load a set number of times one second apart. LoadFromCacheOrDownload resets the state and
 * starts the load coroutine. A failure reaches WarningDelegate either directly or through the
 * error popup. WarningDelegate then restarts the load through _waitRetry, or sets is_error once no
 * tries remain.
 */
using UnityEngine;
using System.Collections;

public class LoadFromWWW : MonoBehaviour
{
	public AssetBundle www_assetbundle;

	private string retry_url = string.Empty;
	private int retry_version;
	private bool show_error = true;
	private int try_count = 1;
	public bool is_error = false;

	public void LoadFromCacheOrDownload(string _url, int _version, bool _show_error = true, int _try_count = 1)
	{
		show_error = _show_error;
		// Stores the tries left after this one. With _try_count 3, the first failure retries with
		// 2 (leaving 1), the second retries with 1 (leaving 0), and the third sets is_error, for
		// three attempts in all.
		try_count = _try_count - 1;
		is_error = false;

		Debug.Log("---- LoadFromWWW.url:" + _url);
		Debug.Log("---- LoadFromWWW.version:" + _version);

		// Cleared on every attempt, retries included, so a non-null value means the latest attempt
		// succeeded.
		www_assetbundle = null;
		retry_url = _url;
		retry_version = _version;
		StartCoroutine(_load_assetbundle(_url, _version, _show_error));
	}

	private IEnumerator _load_assetbundle(string _url, int _version, bool _show_error)
	{
		while (!Caching.ready)
		{
			yield return null;
		}
		
		// A failed load from cache retries or sets is_error through WarningDelegate.
		if (Caching.IsVersionCached( _url,  _version) )
		{
			Debug.Log("(Cached)AssetBundle ver:" + _version + " url:" + _url);

			WWW www = WWW.LoadFromCacheOrDownload(_url, _version);
			yield return www;
			
			if(www.error == null)
			{
				www_assetbundle = www.assetBundle;
			}
			else
			{
				Debug.Log("--- Error Cached Load: "+_url+" error:"+www.error);
				WarningDelegate(0);
				yield break;
			}
		}
		else
		{
			Debug.Log("(NonCached)AssetBundle ver:" + _version + " url:" + _url);

			WWW www = WWW.LoadFromCacheOrDownload(_url, _version);
			yield return www;
			
			if(www.error == null)
			{
				www_assetbundle = www.assetBundle;
			}
			else
			{
				Debug.Log("--- Error Not Found: "+_url+" error:"+www.error);

				if( _show_error )
				{
					WarningManager.Instance.PopupWarning("通信エラー", "データがダウンロード\nできませんでした。", 0, true, WarningDelegate, false);
				}
				else
				{
					WarningDelegate(0);
				}
				yield break;
			}
		}

		yield return null;
	}
	
	private bool IsConnected()
	{
		return (Application.internetReachability != NetworkReachability.NotReachable);
	}

	void WarningDelegate(int _param)
	{
		if( 0 >= try_count )
		{
			is_error = true;
		}
		else
		{
			// 再度実施
			StartCoroutine( _waitRetry() );
		}
	}

	IEnumerator _waitRetry()
	{
		yield return new WaitForSeconds(1f);

		{
			Debug.Log("Retry load AB");
			LoadFromCacheOrDownload( retry_url, retry_version, show_error, try_count );
		}
	}
	
}
