// Stand-in for the game's server and CDN: the asset bundles as zips, and what it reads from the master data.
using System.IO.Compression;
using System.Security.Cryptography;

namespace GameServer;

public class Cdn
{
	public readonly string DataDir;
	/// <summary>Item id → (rarity, icon sprite name), from every master CSV with an item_id column.</summary>
	public readonly Dictionary<int, (int Rarity, string Icon)> Items = new();
	public readonly SortedSet<int> Series = new();

	public Cdn(string dataDir)
	{
		DataDir = dataDir;
		foreach (string file in Files())
		{
			if (!file.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)) continue;
			string[] lines = File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).ToArray();
			if (lines.Length == 0) continue;
			List<string> head = SplitCsv(lines[0]);
			int id = head.IndexOf("item_id"), rarity = head.IndexOf("rarity"), icon = head.IndexOf("icon_spr_name"), series = head.IndexOf("series");
			foreach (List<string> row in lines.Skip(1).Select(SplitCsv))
			{
				if (series >= 0 && series < row.Count && int.TryParse(row[series], out int s) && s > 0) Series.Add(s);
				if (id < 0 || id >= row.Count || !int.TryParse(row[id], out int itemId)) continue;
				Items.TryGetValue(itemId, out var known);
				int r = rarity >= 0 && rarity < row.Count && int.TryParse(row[rarity], out int rr) ? rr : known.Rarity;
				string ic = icon >= 0 && icon < row.Count && row[icon].Length > 0 ? row[icon] : known.Icon;
				Items[itemId] = (r, ic);
			}
		}
	}

	static List<string> SplitCsv(string line)
	{
		var cells = new List<string>();
		var cell = new System.Text.StringBuilder();
		bool quoted = false;
		foreach (char c in line.TrimEnd('\r'))
		{
			if (c == '"') quoted = !quoted;
			else if (c == ',' && !quoted) { cells.Add(cell.ToString().Trim()); cell.Clear(); }
			else cell.Append(c);
		}
		cells.Add(cell.ToString().Trim());
		return cells;
	}

	IEnumerable<string> Files() => Directory.Exists(DataDir)
		? Directory.GetFiles(DataDir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
		: Enumerable.Empty<string>();

	/// <summary>The master data bundle's version: changes whenever a file under the data dir changes.</summary>
	public int MasterVersion()
	{
		using var sha = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
		foreach (string f in Files())
		{
			sha.AppendData(System.Text.Encoding.UTF8.GetBytes(Path.GetFileName(f)));
			sha.AppendData(File.ReadAllBytes(f));
		}
		return (BitConverter.ToInt32(sha.GetHashAndReset(), 0) & 0x7fffffff) % 1000000 + 1;
	}

	/// <summary>
	/// The bundle at "AssetBundle/{platform}/{folder}/{name}_{version}.unity3d", as a zip: the master data bundle holds
	/// every file of the data dir; any other bundle holds empty placeholder entries named after what the game's loaders
	/// ask it for.
	/// </summary>
	public byte[] Bundle(string folder, string name)
	{
		var ms = new MemoryStream();
		using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
		{
			if (folder == "master_db" && name == "master_data")
			{
				var seen = new HashSet<string>();
				foreach (string f in Files())
					if (seen.Add(Path.GetFileName(f)))
						using (Stream s = zip.CreateEntry(Path.GetFileName(f)).Open())
							s.Write(File.ReadAllBytes(f));
			}
			else
			{
				foreach (string entry in EntryNames(folder, name)) zip.CreateEntry(entry);
			}
		}
		return ms.ToArray();
	}

	IEnumerable<string> EntryNames(string folder, string name)
	{
		var names = new List<string>();
		if (folder == "card")
		{
			// CardDataLoaderManager asks for "card_" + icon and "icon_" + icon of each item, the series illustrations and
			// the rarity backgrounds/frames, and finds the bundle of each with GetAbNameFromSpriteName.
			var sprites = new List<string>();
			foreach (var item in Items.Values.Where(i => !string.IsNullOrEmpty(i.Icon)))
			{
				sprites.Add("card_" + item.Icon);
				sprites.Add("icon_" + item.Icon);
			}
			foreach (int s in Series) { sprites.Add($"card_illust_{s:D3}"); sprites.Add($"card_illustBG_{s:D3}"); }
			for (int r = 1; r <= 5; r++) { sprites.Add($"card_bg_{r}_DZ"); sprites.Add($"card_frame_{r}_DZ"); }
			names.AddRange(sprites.Where(s => CardBundleName(s) == name).Distinct());
		}
		// bgm/bgmNNN holds "bgmNNN", battle_field/BgBattle_NN holds "BgBattle_NN"; a monster bundle's textures are named
		// after the prefab's materials, which are not known here, so it (like any other) gets its own name.
		if (names.Count == 0) names.Add(folder == "bgm" ? name + ".ogg" : name);	// a BGM bundle holds the clip
		return names;
	}

	// Same rule as CardDataLoaderManager.GetAbNameFromSpriteName.
	static string CardBundleName(string sprite)
	{
		string[] a = sprite.Split('_');
		if (a[0] == "card" && a.Length > 2 && (a[1] == "sw" || a[1] == "ar" || a[1] == "sh" || a[1] == "he")) return "card_" + a[2];
		if (a[0] == "card" && a.Length > 1 && (a[1] == "blacksmith" || a[1] == "catalyst")) return sprite;
		if (a[0] == "card" && a.Length > 1 && (a[1] == "illust" || a[1] == "illustBG" || a[1] == "bg" || a[1] == "frame")) return "card_illust";
		if (a[0] == "icon") return "card_icon";
		return "card_other";
	}

	/// <summary>src/Data/master_data, found by walking up from the current dir, then from the assembly's dir.</summary>
	public static string FindDataDir()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				if (Directory.Exists(Path.Combine(dir.FullName, "src", "Data")) || File.Exists(Path.Combine(dir.FullName, "src", "Assembly-CSharp.csproj")))
					return Path.Combine(dir.FullName, "src", "Data", "master_data");
		return Path.Combine(Directory.GetCurrentDirectory(), "src", "Data", "master_data");
	}
}
