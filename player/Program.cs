// The player: boots the game (GameHost), runs 30 frames a second and takes the touch screen's part from typed lines.
//   dotnet run --project player [-- [--client-version N] PORT]   (no PORT: the game-server stand-in runs in-process, requiring
//   client version N or newer when given)
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	const string Help = "commands: tap <name or path> | tap (the screen, e.g. to go on in a talk) | type <name or path> <text> | buttons | scene | frames <n> | wait <name> [frames] | errors | quit";

	public static void Main(string[] args)
	{
		var rest = args.ToList();
		int at = rest.IndexOf("--client-version");
		int version = at >= 0 ? int.Parse(rest[at + 1]) : 0;
		if (at >= 0) rest.RemoveRange(at, 2);
		GameHost.Boot(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), rest.Count > 0 ? int.Parse(rest[0]) : 0, version);
		Console.WriteLine($"player: server 127.0.0.1:{GameHost.Port}, data {Application.persistentDataPath}");
		Console.WriteLine(Help);

		var lines = new BlockingCollection<string>();
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		var clock = Stopwatch.StartNew();
		long frame = 0;
		while (!Host.QuitRequested)
		{
			while (lines.TryTake(out string line))
				if (!Run(line.Trim())) { GameHost.Stop(); return; }
			if (lines.IsCompleted) break;
			Step(1);
			frame++;
			int ahead = (int)(frame * 1000 / 30 - clock.ElapsedMilliseconds);
			if (ahead > 0) Thread.Sleep(ahead);
		}
		GameHost.Stop();
	}

	static void Step(int n)
	{
		for (int i = 0; i < n; i++)
		{
			try { Host.Frame(); }
			catch (Exception e) { Console.WriteLine("player: frame: " + e); }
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
				GameObject go = GameHost.Find(arg);
				Console.WriteLine(go == null ? "player: no active " + arg : NGUIHost.Click(go) ? "player: tapped " + Path(go) : "player: tapped " + Path(go) + " (nothing acted)");
				break;
			case "type":
				string[] a = arg.Split(' ', 2);
				UIInput input = GameHost.Find(a[0])?.GetComponent<UIInput>();
				if (input == null) Console.WriteLine("player: no input " + a[0]);
				else NGUIHost.Type(input, a.Length > 1 ? a[1] : "");
				break;
			case "buttons":
				foreach (GameObject b in Host.SceneObjects().Where(o => NGUIHost.CanTap(o) && (o.GetComponent<UIButton>() != null || o.GetComponent<UIEventListener>() != null || o.GetComponent<UIButtonMessage>() != null)))
					Console.WriteLine("  " + Path(b));
				break;
			case "scene": Console.Write(Host.DescribeScene()); break;
			case "frames": Step(int.Parse(arg)); break;
			case "wait":
				string[] p = arg.Split(' ');
				int max = p.Length > 1 ? int.Parse(p[1]) : 900;
				bool ok = false;
				for (int i = 0; i < max && !(ok = GameHost.Find(p[0]) != null); i++) Step(1);
				Console.WriteLine(ok ? "player: found " + p[0] : "player: no " + p[0] + " after " + max + " frames");
				break;
			case "errors": foreach (string e in Host.Errors) Console.WriteLine("  " + e); break;
			case "quit": return false;
			default: Console.WriteLine(Help); break;
		}
		return true;
	}

	static string Path(GameObject go)
	{
		string s = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) s = t.name + "/" + s;
		return s;
	}
}
