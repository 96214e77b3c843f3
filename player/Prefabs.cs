// The asset database's part: builds the prefabs the game loads by path (Resources.Load) as blank GameObjects
// carrying the game's component, its inspector references filled with blank placeholders of their types,
// and only the children the code finds by path (the table below).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Prefabs
{
	static readonly Assembly Game = typeof(NwConfig).Assembly;

	/// <summary>Resources paths whose component is not named by the path (path prefix → type).</summary>
	static readonly Dictionary<string, string> PathTypes = new(StringComparer.OrdinalIgnoreCase)
	{
		["Prefabs/UI_Sequence/BootSequence"] = "Seq_Boot",
		["Prefabs/UI_Sequence/MyRoom"] = "Seq_Room",
		["Prefabs/UI_Popup/ConnectingPopup"] = "Pop_ConnectingPopup",
		["Prefabs/UI_Popup/SystemMessage"] = "Pop_SystemMessage",
		["Prefabs/Title/LoadingEvent"] = "LoadingEventManager",
		["Prefabs/Room/ItemDetailStatus"] = "EquipDetailStatus",
		["Prefabs/Adventure/Chara/H002"] = "ModelEquipControllerHero",
		["Prefabs/Adventure/Chara/H001"] = "ModelEquipControllerMaster",
		["Prefabs/Adventure/Chara/"] = "Animator",
		["Prefabs/UI_Scroll/ScrollList"] = "ScrollListLight",
	};

	/// <summary>
	/// Per component type: what its prefab holds beyond the inspector fields. "path" a child, "path:Type" a child
	/// carrying Type, "path=Method" a child button whose onClick calls Method of the component, "field*N" N entries
	/// for an array field (default 4). A first segment naming a field starts at that field's placeholder or prefab.
	/// </summary>
	static readonly Dictionary<string, string[]> Parts = new()
	{
		["SoundUtil"] = new[] { "seList*127", "jingleList*7" },
		["Pop_SystemMessage"] = new[] { "buttons0/Label:UILabel", "buttons1/Label:UILabel", "buttons2/Label:UILabel", "buttons3/Label:UILabel" },
		["Seq_Title"] = new[] { "go_root/TapArea=titlePush", "prefab_first:TitleTransButtonController", "prefab_usual:TitleTransButtonController", "go_debug_buttons*1" },
		["Seq_Boot"] = new[] { "EventRoot" },
		["LoadingEventManager"] = new[] { "Message/Yuusya:LoadingMessageManager", "Message/Father:LoadingMessageManager", "Character/Yuusya", "Character/Father" },
		["Pop_AreaSelect"] = new[] { "typeButtons*5", "selectTF/upper", "selectTF/downner" },
		["QuestSelect"] = new[] { "goButton=GoButton", "backButton=BackButton" },
		["Pop_QuestResult"] = new[] { "resultPage:QuestResultEXP", "levelupPage:QuestResultLevelup", "itemPage:QuestResultItems", "commentPage:QuestResultComment", "window/next=NextPage" },
		["main"] = new[] { "topStatusPrefab:TopStatus", "bottomMenuPrefab:BottomMenu", "menuBGPrefab:MenuBackGround" },
	};

	/// <summary>Host.ResourceFactory: the asset for a Resources path, or null.</summary>
	public static UnityEngine.Object Load(string path)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		Type type = TypeFor(path, name);
		if (path.StartsWith("Texture/", StringComparison.OrdinalIgnoreCase)) return new Texture2D(1, 1) { name = name };
		if (type == null && !path.StartsWith("Prefabs/", StringComparison.OrdinalIgnoreCase)) return Text(name);
		bool row = path.StartsWith("Prefabs/UI_Scroll/", StringComparison.OrdinalIgnoreCase) && type != null && type != typeof(ScrollListLight);
		return Host.BuildAsset(() => { var go = Build(name, type); if (row) go.AddComponent<UIWidget>(); if (path.StartsWith("Prefabs/Adventure/Chara/") && go.GetComponent<Animator>() == null) go.AddComponent<Animator>(); return go; });	// a list row's widget gives its height
	}

	/// <summary>The folder whose files are served as text resources by file name (the master data folder).</summary>
	public static string DataDir = GameServer.Cdn.FindDataDir();

	static TextAsset Text(string name)
	{
		string file = System.IO.Directory.Exists(DataDir) ? System.IO.Directory.GetFiles(DataDir, "*", System.IO.SearchOption.AllDirectories)
			.FirstOrDefault(f => System.IO.Path.GetFileName(f) == name || System.IO.Path.GetFileNameWithoutExtension(f) == name) : null;
		return file == null ? null : new TextAsset(System.IO.File.ReadAllText(file)) { name = name };
	}

	static Type TypeFor(string path, string name)
	{
		foreach (var kv in PathTypes)
			if (path.StartsWith(kv.Key, StringComparison.OrdinalIgnoreCase)) return Find(kv.Value);
		if (path.StartsWith("Prefabs/UI_Sequence/", StringComparison.OrdinalIgnoreCase)) return Find("Seq_" + name);
		if (path.StartsWith("Prefabs/UI_Popup/", StringComparison.OrdinalIgnoreCase))
			return Find("Pop_" + name) ?? (name.StartsWith("Window") ? Find("Pop_" + name.Substring(6)) : Find("Pop_Window" + name)) ?? Find(name);
		return Find(name);
	}

	/// <summary>A game component type by name (null if it is not in the build).</summary>
	public static Type Find(string name)
	{
		Type t = Game.GetType(name) ?? typeof(UIWidget).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name);
		return Placeable(t) ? t : null;
	}

	static bool Placeable(Type t) => t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters;

	/// <summary>A GameObject named name carrying type (if any) with its inspector fields and parts filled.</summary>
	public static GameObject Build(string name, Type type)
	{
		var go = new GameObject(name);
		if (type != null)
		{
			if (type.Name.StartsWith("Pop_") || type.Name.StartsWith("Seq_")) go.AddComponent<UIPanel>();
			Fill(go.AddComponent(type), 0);
		}
		return go;
	}

	/// <summary>Fills the inspector fields of c (public or [SerializeField] of Object types) with blank placeholders, then adds its parts.</summary>
	public static void Fill(Component c, int depth)
	{
		if (c == null || c.GetType().Assembly != Game || depth > 2) return;
		var go = c.gameObject;
		Parts.TryGetValue(c.GetType().Name, out var parts);
		parts ??= Array.Empty<string>();
		var prefabs = new Dictionary<string, GameObject>();
		for (Type t = c.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.GetValue(c) is UnityEngine.Object) continue;
				Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
				if (ft == typeof(string)) { f.SetValue(c, f.GetValue(c) ?? ""); continue; }
				if (et == null)
				{
					string sub = ft.IsAbstract ? parts.FirstOrDefault(p => p.StartsWith(f.Name + ":")) : null;	// the concrete type of an abstract field
					var v = Placeholder(go, f.Name, sub != null ? Find(sub.Substring(f.Name.Length + 1)) : ft, depth, prefabs);
					if (v != null) f.SetValue(c, v);
					continue;
				}
				if (f.GetValue(c) != null) continue;
				string count = parts.FirstOrDefault(p => p.StartsWith(f.Name + "*"));
				bool plain = et.IsClass && et.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(et) && et.GetConstructor(Type.EmptyTypes) != null;
				int n = et != typeof(GameObject) && !plain && !Placeable(et) && Blank(et) == null ? 0 : count != null ? int.Parse(count.Substring(f.Name.Length + 1)) : 4;
				var list = (IList)(ft.IsArray ? Array.CreateInstance(et, n) : Activator.CreateInstance(ft));
				for (int i = 0; i < n; i++)
				{
					var v = plain ? Plain(Child(go, f.Name + i), et, depth, prefabs) : Placeholder(go, f.Name + i, et, depth, prefabs);
					if (ft.IsArray) list[i] = v; else list.Add(v);
				}
				f.SetValue(c, list);
			}
		foreach (string p in parts) if (!p.Contains('*')) AddPart(c, p, prefabs, depth);
	}

	/// <summary>An entry of a [Serializable] class list: its Object fields filled with placeholders under holder.</summary>
	static object Plain(GameObject holder, Type t, int depth, Dictionary<string, GameObject> prefabs)
	{
		object v = Activator.CreateInstance(t);
		foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
			if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) f.SetValue(v, Placeholder(holder, f.Name, f.FieldType, depth, prefabs));
		return v;
	}

	static object Placeholder(GameObject parent, string name, Type ft, int depth, Dictionary<string, GameObject> prefabs)
	{
		if (ft == typeof(GameObject))
		{
			if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0) return Child(parent, name);
			var p = Host.CreatePrefab(name);
			prefabs[name] = p;
			return p;
		}
		if (ft == typeof(Transform)) return Child(parent, name).transform;
		if (!Placeable(ft)) return Blank(ft);
		var c = Child(parent, name).AddComponent(ft);
		Fill(c, depth + 1);
		return c;
	}

	/// <summary>A blank asset of a non-component Object type (an empty clip, texture, material), or null.</summary>
	static UnityEngine.Object Blank(Type t)
	{
		if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(1, 1);
		if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsAbstract || t == typeof(TextAsset) || t.GetConstructor(Type.EmptyTypes) == null) return null;
		return (UnityEngine.Object)Activator.CreateInstance(t);
	}

	static GameObject Child(GameObject parent, string name)
	{
		var t = parent.transform.Find(name);
		if (t != null) return t.gameObject;
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static void AddPart(Component c, string spec, Dictionary<string, GameObject> prefabs, int depth)
	{
		string method = null, type = null;
		int i = spec.IndexOf('=');
		if (i >= 0) { method = spec.Substring(i + 1); spec = spec.Substring(0, i); }
		i = spec.IndexOf(':');
		if (i >= 0) { type = spec.Substring(i + 1); spec = spec.Substring(0, i); }
		var segs = spec.Split('/');
		GameObject go = prefabs.TryGetValue(segs[0], out var p) ? p : Child(c.gameObject, segs[0]);
		for (int k = 1; k < segs.Length; k++) go = Child(go, segs[k]);
		if (type != null)
		{
			Type t = Find(type);
			if (t != null && go.GetComponent(t) == null) Fill(go.AddComponent(t), depth + 1);
		}
		if (method != null)
		{
			var b = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
			if (go.GetComponent<BoxCollider>() == null) go.AddComponent<BoxCollider>();
			EventDelegate.Add(b.onClick, new EventDelegate((MonoBehaviour)c, method));
		}
	}
}
