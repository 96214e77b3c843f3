// Stand-in for the game's server and CDN: starts it on 127.0.0.1 and waits.
namespace GameServer;

public static class Program
{
	// dotnet run --project stubs/GameServer -- PORT [DATA_DIR]
	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		var server = new Server(args.Length > 1 ? args[1] : null);
		server.Start(port);
		Console.WriteLine($"game server stand-in on http://127.0.0.1:{port}/ (master data: {server.DataDir})");
		Thread.Sleep(Timeout.Infinite);
	}
}
