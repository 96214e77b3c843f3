using System;
using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>DataManager loads the master data bundle from the CDN stand-in through the boot scene's loaders.</summary>
public class MasterDataTests : IDisposable
{
	public void Dispose() => GameHost.Stop();

	static IEnumerator Then(DataManager dm, IEnumerator co, Action done)
	{
		yield return dm.StartCoroutine(co);
		done();
	}

	[Fact]
	public void MissingBundleSetsLoadError()
	{
		GameHost.Boot(null, GameServer.Server.FreePort());	// the boot scene, its CDN address answering nothing
		Host.Frame();	// main.Start adds the DataManager
		DataManager dm = main.dataManager;
		bool done = false;
		dm.StartCoroutine(Then(dm, dm.co1stAssetBundleLoad(), () => done = true));
		Assert.True(Host.RunUntil(() => done, 5000));
		Assert.True(dm.is_load_error);
	}
}
