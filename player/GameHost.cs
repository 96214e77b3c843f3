// The Unity player's part, for the player program and the tests: the boot scene, the prefabs, the server address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class GameHost
{
	/// <summary>The boot scene's managers, each on its own object under RootMain (WarningManager and TutorialManager are plain classes that make their own Instance).</summary>
	public static readonly Type[] Managers = {
		typeof(SequenceManager), typeof(SoundUtil), typeof(FadeManager), typeof(NwManager), typeof(NwCommCheck), typeof(AssetBundleManager),
		typeof(MasterDataLoader), typeof(BgmDataLoaderManager), typeof(SeDataLoader), typeof(CardDataLoaderManager), typeof(MonsterDataLoaderManager),
		typeof(BattleFieldDataLoaderManager), typeof(TowerFieldDataLoaderManager), typeof(PaymentManager), typeof(PushNotifyManager),
		typeof(PartyTrackManager), typeof(CameraManager), typeof(BuyGemManager), typeof(BuyGemRecoveryManager), typeof(ItemData), typeof(GetItemIconManager),
	};

	/// <summary>The in-process game-server stand-in (null when the player uses a running one).</summary>
	public static GameServer.Server Server { get; private set; }
	public static int Port { get; private set; }
	public static GameObject Root { get; private set; }

	/// <summary>
	/// Resets the engine, points the persistent path at dataDir (a fresh temp folder when null), starts the
	/// server stand-in on a free port (or uses the one on port, kept if it is the in-process one), points NwConfig at it, registers the prefab
	/// factory and builds the boot scene. Run frames (Host.Frame) to start the game. clientVersion: the oldest client the started server
	/// accepts (0: its own default).
	/// </summary>
	public static void Boot(string dataDir = null, int port = 0, int clientVersion = 0)
	{
		if (Server != null && Server.Port == port) Host.Reset();	// a restart against the same in-process server
		else Stop();
		Host.SetPersistentDataPath(dataDir ?? Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N")));
		NewProcess();
		if (port == 0)
		{
			Server = new GameServer.Server();
			if (clientVersion > 0) Server.ClientVersion = clientVersion;
			Server.IsPaidReceipt = Message.PurchaseManager.IsPaid;	// the server asks the billing stand-in which receipts it made paid
			port = GameServer.Server.FreePort();
			Server.Start(port);
		}
		Port = port;
		NwConfig.host = NwConfig.host_cdn = "127.0.0.1:" + port + "/";
		Host.ResourceFactory = Prefabs.Load;
		BuildScene();
	}

	/// <summary>The app started again: a new boot scene on the same save folder, against the same server.</summary>
	public static void Reboot()
	{
		Host.Reset();
		NewProcess();
		BuildScene();
	}

	/// <summary>The game's static fields as the game was first loaded (taken before any game code runs).</summary>
	static readonly List<(FieldInfo field, object value)> initial = Snapshot();

	static List<(FieldInfo field, object value)> Snapshot()
	{
		var list = new List<(FieldInfo field, object value)>();
		foreach (Type t in typeof(main).Assembly.GetTypes())
		{
			if (t == typeof(NwConfig) || t.ContainsGenericParameters) continue;
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) list.Add((f, Copy(f.GetValue(null), new(ReferenceEqualityComparer.Instance))));
		}
		return list;
	}

	/// <summary>A new process: the game's static fields get back the values they had when the game was first loaded (NwConfig, the build's settings, stays).</summary>
	static void NewProcess()
	{
		foreach (var (f, v) in initial) f.SetValue(null, Copy(v, new(ReferenceEqualityComparer.Instance)));
	}

	/// <summary>A deep copy of the game's own objects, arrays and collections; anything else is shared.</summary>
	static object Copy(object o, Dictionary<object, object> done)
	{
		if (o == null) return null;
		Type type = o.GetType();
		if (!type.IsArray && type.Assembly != typeof(main).Assembly && !(type.Namespace ?? "").StartsWith("System.Collections")) return o;
		if (type.IsPrimitive || type.IsEnum || o is Delegate || o is UnityEngine.Object) return o;
		if (done.TryGetValue(o, out object c)) return c;
		if (o is Array a)
		{
			Array b = (Array)a.Clone();
			done[o] = b;
			if (a.Rank == 1) for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), done), i);
			return b;
		}
		done[o] = c = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
		for (Type t = type; t != null; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				f.SetValue(c, Copy(f.GetValue(o), done));
		return c;
	}

	/// <summary>Destroys the scene and stops the in-process server.</summary>
	public static void Stop()
	{
		Host.Reset();
		Server?.Stop();
		Server = null;
		Root = null;
	}

	static GameObject Add(GameObject parent, string path)
	{
		foreach (string name in path.Split('/'))
		{
			Transform t = parent.transform.Find(name);
			if (t == null)
			{
				t = new GameObject(name).transform;
				t.parent = parent.transform;
			}
			parent = t.gameObject;
		}
		return parent;
	}

	/// <summary>The boot scene: built inactive, then activated so every Awake runs before the first Start.</summary>
	static void BuildScene()
	{
		Root = new GameObject("RootMain");
		Root.SetActive(false);
		GameObject cam = Add(Root, "UI Root (2D)/Camera");
		cam.AddComponent<Camera>();
		Add(cam, "Anchor/Panel").AddComponent<UIPanel>();
		Add(cam, "Anchor/Panel/DialogCamera").AddComponent<Camera>();
		GameObject failure = Add(cam, "Anchor/Panel/YuusyaQuestFailure");	// the defeat screen of a run (main.failedReturnDungeon)
		Add(failure, "fadepanel").AddComponent<UISprite>();
		failure.AddComponent<Animator>();
		failure.SetActive(false);
		Add(Root, "CameraDialog").AddComponent<Camera>();
		Add(Root, "3Dobject/Opening");
		foreach (Type t in Managers)
			Prefabs.Fill(Add(Root, t.Name).AddComponent(t), 0);
		Prefabs.Fill(Root.AddComponent<main>(), 0);
		// the billing plug-in hands a paid purchase to PaymentManager, with the user id the game gave as its payload
		Message.PurchaseManager.onPaid = (id, data, sig) => PaymentManager.Instance.Start_android(id, data, sig, SystemSaveDataManager.SystemData.user_id.ToString("d"));
		Root.SetActive(true);
	}

	/// <summary>The newest (top-most) active object of the scene named nameOrPath (or whose path ends with it), preferring one a tap can reach.</summary>
	public static GameObject Find(string nameOrPath)
	{
		List<GameObject> all = FindAll(nameOrPath);
		return all.LastOrDefault(NGUIHost.CanTap) ?? all.LastOrDefault();
	}

	/// <summary>The active objects of the scene named nameOrPath (or whose path ends with it), oldest first.</summary>
	public static List<GameObject> FindAll(string nameOrPath) =>
		Host.SceneObjects().Where(go => go.activeInHierarchy && EndsWith(go.transform, nameOrPath.Trim('/').Split('/'))).ToList();

	static bool EndsWith(Transform t, string[] parts)
	{
		for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
			if (t == null || t.name != parts[i]) return false;
		return true;
	}
}
