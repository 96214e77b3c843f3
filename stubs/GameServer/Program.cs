// Stand-in for the game's server and CDN: starts it on 127.0.0.1 and waits, logging each command it handles.
namespace GameServer;

public static class Program
{
	// dotnet run --project stubs/GameServer -- [--client-version N] PORT [DATA_DIR]
	public static void Main(string[] args)
	{
		var rest = args.ToList();
		int at = rest.IndexOf("--client-version");
		int version = at >= 0 ? int.Parse(rest[at + 1]) : 0;
		if (at >= 0) rest.RemoveRange(at, 2);
		int port = rest.Count > 0 ? int.Parse(rest[0]) : 8080;
		var server = new Server(rest.Count > 1 ? rest[1] : null);
		if (version > 0) server.ClientVersion = version;
		server.Log = Console.WriteLine;
		server.Start(port);
		Console.WriteLine($"game server stand-in on http://127.0.0.1:{port}/ (master data: {server.DataDir}, client version {server.ClientVersion} or newer)");
		Thread.Sleep(Timeout.Infinite);
	}
}
