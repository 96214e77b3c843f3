// The player: boots the game (GameHost), runs 30 frames a second and takes the touch screen's part from typed lines.
//   dotnet run --project player [-- [--debug] [--client-version N] [PORT]]   (no PORT: the game-server stand-in runs in-process,
//   requiring client version N or newer when given; --debug: the debug build)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	const string Help = "commands: tap <name or path> [n] | tap (the screen, e.g. to go on in a talk) | type <name or path> <text> | drag <name> <name>... (a finger drawn through them) | buttons | scene"
		+ " | links | link <n> (the web page shown) | frames <n> | wait <name> [frames] | errors | quit";

	public static void Main(string[] args)
	{
		NwConfig.is_debug_mode = args.Contains("--debug");	// the build setting: the debug build shows the debug menus
		int at = Array.IndexOf(args, "--client-version");
		string port = args.Where((a, i) => !a.StartsWith("--") && (at < 0 || i != at + 1)).FirstOrDefault();
		GameHost.Boot(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), port != null ? int.Parse(port) : 0, at >= 0 ? int.Parse(args[at + 1]) : 0);
		Console.WriteLine($"player: server 127.0.0.1:{GameHost.Port}, data {Application.persistentDataPath}" + (NwConfig.is_debug_mode ? ", debug build" : ""));
		Console.WriteLine(Help);

		var lines = new BlockingCollection<string>();
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		var clock = Stopwatch.StartNew();
		long frame = 0;
		while (!Host.QuitRequested)
		{
			while (!Host.QuitRequested && lines.TryTake(out string line))	// the game's Application.Quit ends the player, as the host does
			{
				if (!Run(line.Trim())) { GameHost.Stop(); return; }
				Show();	// what a tap or link started between frames (a sound may end by the next frame)
			}
			if (lines.IsCompleted) break;
			Step(1);
			frame++;
			int ahead = (int)(frame * 1000 / 30 - clock.ElapsedMilliseconds);
			if (ahead > 0) Thread.Sleep(ahead);
		}
		if (Host.QuitRequested) Console.WriteLine("player: the game quit");
		GameHost.Stop();
	}

	static int urlsShown;
	static string shared;
	static readonly Dictionary<AudioSource, (AudioClip clip, float shown, float last)> sounding = new();

	static void Step(int n)
	{
		for (int i = 0; i < n && !Host.QuitRequested; i++)	// once the game has quit, no frame runs
		{
			try { Host.Frame(); }
			catch (Exception e) { Console.WriteLine("player: frame: " + e); }
			Show();
		}
	}

	/// <summary>What the game handed the device since the last call: addresses opened, texts shared, sounds heard.</summary>
	static void Show()
	{
		if (urlsShown > Host.OpenedUrls.Count) urlsShown = 0;	// a new boot
		for (; urlsShown < Host.OpenedUrls.Count; urlsShown++) Console.WriteLine("player: opened " + Host.OpenedUrls[urlsShown]);
		if (SocialWrapper.SocialConnector.LastSharedText != shared) Console.WriteLine("player: shared " + (shared = SocialWrapper.SocialConnector.LastSharedText)?.Replace("\n", " "));	// the share sheet
		foreach (AudioSource a in SoundUtil.soundUtil?.GetComponentsInChildren<AudioSource>() ?? new AudioSource[0])	// the speaker: a sound as it starts or is muted, and the volume a fade settles at
			if (a.isPlaying && a.clip != null)
			{
				var (clip, shown, last) = sounding.GetValueOrDefault(a, (null, 0f, 0f));
				bool show = clip != a.clip || (a.volume > 0) != (shown > 0) || (a.volume > 0 && a.volume == last && a.volume != shown);
				sounding[a] = (a.clip, show ? a.volume : shown, a.volume);
				if (show) Console.WriteLine("player: sound " + (a.clip.name.Length > 0 ? a.clip.name + " " : "") + "at volume " + a.volume.ToString("0.##"));
			}
	}

	/// <summary>Runs one typed command; false to quit.</summary>
	static bool Run(string line)
	{
		if (line.Length == 0) return true;
		string[] w = line.Split(' ', 2);
		string arg = w.Length > 1 ? w[1].Trim() : "";
		switch (w[0])
		{
			case "tap" when arg.Length == 0:
				Host.Click(new Vector2(Screen.width / 2f, Screen.height / 2f));
				Console.WriteLine("player: tapped the screen");
				break;
			case "tap":
				string[] t = arg.Split(' ');
				GameObject go = t.Length > 1 && int.TryParse(t[^1], out int n)	// the n-th match, counted as `buttons` numbers them
					? GameHost.FindAll(string.Join(' ', t[..^1])).ElementAtOrDefault(n - 1) : GameHost.Find(arg);
				Console.WriteLine(go == null ? "player: no active " + arg : NGUIHost.Click(go) ? "player: tapped " + Path(go) : "player: tapped " + Path(go) + " (nothing acted)");
				break;
			case "type":
				string[] a = arg.Split(' ', 2);
				UIInput input = GameHost.Find(a[0])?.GetComponent<UIInput>();
				if (input == null) Console.WriteLine("player: no input " + a[0]);
				else NGUIHost.Type(input, a.Length > 1 ? a[1] : "");
				break;
			case "drag": Drag(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
			case "buttons":
				var buttons = Host.SceneObjects().Where(o => NGUIHost.CanTap(o) && (o.GetComponent<UIButton>() != null || o.GetComponent<UIEventListener>() != null || o.GetComponent<UIButtonMessage>() != null
					|| o.GetComponent<UIPopupList>() != null)).ToList();
				var twins = buttons.GroupBy(Path).Where(g => g.Count() > 1).ToDictionary(g => g.Key, g => GameHost.FindAll(g.Key));
				foreach (GameObject b in buttons)
				{	// the one button of a row (an instance of a prefab, or a list's row: a widget) shows its row's labels
					GameObject row = b.transform.parent?.gameObject;
					string path = Path(b);
					string[] labels = Labels(b).ToArray();
					if (labels.Length == 0 && row != null && (row.name.EndsWith("(Clone)") || row.GetComponent<UIWidget>() != null) && buttons.Count(o => o.transform.IsChildOf(row.transform)) == 1) labels = Labels(row).ToArray();
					Console.WriteLine("  " + path + (twins.TryGetValue(path, out var all) ? " " + (all.IndexOf(b) + 1) : "") + (labels.Length > 0 ? "  \"" + string.Join("\" \"", labels) + "\"" : ""));
				}
				break;
			case "scene":
				foreach (GameObject root in Host.SceneObjects().Where(o => o.transform.parent == null)) Describe(root.transform, 1);
				break;
			case "links":
				WebViewObject web = Page();
				if (web == null) Console.WriteLine("player: no web page shown");
				else
				{
					Console.WriteLine($"player: page {web.url}: {web.text}");
					for (int i = 0; i < web.links.Count; i++) Console.WriteLine($"  {i + 1} {web.links[i].text} -> {web.links[i].target}");
				}
				break;
			case "link":
				WebViewObject shown = Page();
				var link = shown?.links.ElementAtOrDefault(int.TryParse(arg, out int k) ? k - 1 : -1);
				if (link?.target == null) Console.WriteLine("player: no link " + arg);
				else { Console.WriteLine("player: followed " + link.Value.target); shown.Follow(link.Value.target); }
				break;
			case "frames": Step(int.Parse(arg)); break;
			case "wait":
				string[] p = arg.Split(' ');
				int max = p.Length > 1 ? int.Parse(p[1]) : 900;
				bool ok = false;
				for (int i = 0; i < max && !(ok = GameHost.Find(p[0]) != null); i++) Step(1);
				if (ok) Step(1);	// the screen found runs its first frame (its Start) before a person can use it
				Console.WriteLine(ok ? "player: found " + p[0] : "player: no " + p[0] + " after " + max + " frames");
				break;
			case "errors": foreach (string e in Host.Errors) Console.WriteLine("  " + e); break;
			case "quit": return false;
			default: Console.WriteLine(Help); break;
		}
		return true;
	}

	/// <summary>
	/// A finger drawn through the named objects: it touches down on the first, moves over each next one in a few
	/// frames, and lifts on the last. Where an object shows on the screen is told by the camera nearest to it in the scene.
	/// </summary>
	static void Drag(string[] names)
	{
		var points = new List<Vector2>();
		foreach (string name in names)
		{
			GameObject go = GameHost.Find(name);
			if (go == null) { Console.WriteLine("player: no active " + name); return; }
			Camera cam = null;
			for (Transform t = go.transform; t != null && cam == null; t = t.parent)
				cam = t.GetComponent<Camera>() ?? Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).GetComponent<Camera>()).FirstOrDefault(c => c != null);
			Vector3 s = cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
			points.Add(new Vector2(s.x, s.y));
		}
		if (points.Count == 0) return;
		void Touch(Vector2 at, TouchPhase ph) { Host.SetTouches(new Touch { position = at, phase = ph, tapCount = 1 }); Step(1); }
		Touch(points[0], TouchPhase.Began);
		for (int i = 1; i < points.Count; i++)
			for (int f = 1; f <= 4; f++) Touch(points[i - 1] + (points[i] - points[i - 1]) * (f / 4f), TouchPhase.Moved);
		Touch(points[^1], TouchPhase.Ended);
		Host.SetTouches();
		Step(1);
		Console.WriteLine("player: dragged through " + string.Join(" ", names));
	}

	/// <summary>The texts of the labels under go (active and not faded out).</summary>
	static IEnumerable<string> Labels(GameObject go) =>
		go.GetComponentsInChildren<UILabel>().Where(l => l.alpha > 0).Select(l => l.processedText.Replace("\n", " ").Trim()).Where(l => l.Length > 0);

	/// <summary>One line per object: its active flag, its components and a label's text; then its children.</summary>
	static void Describe(Transform t, int depth)
	{
		GameObject go = t.gameObject;
		UILabel label = go.GetComponent<UILabel>();
		Console.WriteLine(new string(' ', depth * 2) + go.name + (go.activeSelf ? "" : " (inactive)") + " [" + string.Join(", ", go.GetComponents<Component>().Where(c => c is not Transform).Select(c => c.GetType().Name)) + "]"
			+ (label != null && label.text.Length > 0 ? " \"" + label.processedText.Replace("\n", "\\n") + "\"" : ""));
		for (int i = 0; i < t.childCount; i++) Describe(t.GetChild(i), depth + 1);
	}

	/// <summary>The web page shown: the newest visible web view.</summary>
	static WebViewObject Page() => Host.SceneObjects().Reverse().Select(o => o.GetComponent<WebViewObject>()).FirstOrDefault(w => w != null && w.visibility && w.gameObject.activeInHierarchy);

	static string Path(GameObject go)
	{
		string s = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) s = t.name + "/" + s;
		return s;
	}
}
