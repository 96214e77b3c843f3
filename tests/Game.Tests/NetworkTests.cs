/*
 * Sends one CheckNews command through NwManager to a local HttpListener that the test controls.
 * Serve logs every request and replies with the scripted answer, or with nothing. The constructor
 * starts the listener on a free port, boots the game against that port and starts Serve. Dispose
 * closes the listener and restores the NwConfig values that the tests change. Each test calls
 * Send, which runs frames until the command's callback fires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// A command's round trip through the scene's NwManager (the player's host set-up, GameHost) to an HTTP listener on
// 127.0.0.1 that gives the answers the game-server stand-in never gives, and its error paths.
public class NetworkTests : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly List<string> requests = new List<string>();	// "METHOD path body"
	string answer;	// null: the listener never answers
	/// <summary>
	/// These are static settings, so they are saved here and restored in Dispose to keep them from
	/// leaking into later tests.
	/// </summary>
	readonly float timeout = NwConfig.timeoutSeconds, wait = NwConfig.waitConnectingSeconds;

	public NetworkTests()
	{
		// Port 0 makes the OS pick a free port. The probe is stopped so that the HttpListener can
		// bind that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		GameHost.Boot(null, port);	// the scene's NwManager talks to this listener
		Host.Frame();
		NwConfig.waitConnectingSeconds = 0f;
		Task.Run(Serve);
	}

	public void Dispose()
	{
		listener.Close();
		GameHost.Stop();
		NwConfig.timeoutSeconds = timeout;
		NwConfig.waitConnectingSeconds = wait;
	}

	async Task Serve()
	{
		while (listener.IsListening) {
			HttpListenerContext ctx;
			// GetContextAsync throws once Dispose has closed the listener, and returning ends the
			// loop.
			try { ctx = await listener.GetContextAsync(); } catch { return; }
			string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			lock (requests) requests.Add(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + body);
			// With no answer the request is still logged but the response is left open, so the
			// client only gets a timeout.
			if (answer == null) continue;
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(answer);
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	// Sends NwCmdCheckNews (errors not shown by NwManager) and returns what its callback got.
	(NwCmdCheckNews cmd, NetworkError? error) Send(string server_answer)
	{
		answer = server_answer;
		NwManager nm = NwManager.Instance;
		NwCmdCheckNews cmd = nm.GetCmd<NwCmdCheckNews>();
		cmd.SetHideIndicator();
		NetworkError? error = null;
		// Success is stored as NoError, so a non-null error means the command has finished either
		// way.
		cmd.SetCallBack(() => error = NetworkError.NoError, e => error = e);
		// The read ids show up in the posted body as readed_news=3_10.
		cmd.ExecCmd(false, new int[] { 3, 10 });
		Assert.True(Host.RunUntil(() => error != null, 100000));
		Assert.Equal(error, nm.LastError);
		return (cmd, error);
	}

	[Fact]
	public void RoundTripPostsTheParamsWithTheHashAndReadsTheAnswer()
	{
		var (cmd, error) = Send("{\"result\":0,\"data\":{\"00\":\"news/1\",\"01\":1,\"02\":12,\"03\":7}}");

		Assert.Equal(NetworkError.NoError, error);
		Assert.True(cmd.IsFinished());
		Assert.Equal("news/1", cmd.news_url);
		Assert.Equal(12, cmd.newest_id);
		Assert.Equal(7, cmd.news_url_id);
		string request = Assert.Single(requests);
		Assert.StartsWith("POST /api/CheckNews ", request);
		Assert.Contains("readed_news=3_10", request);
		// The hashed field names are sent comma-joined (URL-encoded %2C), and the hash is 64
		// lowercase hex digits.
		Assert.Contains("hkeys=uid%2Cuid2%2Ccver%2Catime%2Creaded_news", request);
		Assert.Matches("hash=[0-9a-f]{64}", request);
	}

	[Fact]
	public void ServerResultCodeFailsTheCommand()
	{
		Assert.Equal(NetworkError.Maintenance, Send("{\"result\":10}").error);
		Assert.Equal(NetworkError.ServerError, Send("{\"result\":102}").error);
		Assert.True(NwManager.Instance.GetCmd<NwCmdCheckNews>().IsError());
	}

	[Fact]
	public void UnparsableAnswerFailsTheCommand()
	{
		// A single request shows that a parse failure is not retried, unlike a timeout.
		Assert.Equal(NetworkError.ParseFailed, Send("<html>busy</html>").error);
		Assert.Single(requests);
		Assert.True(GameKit.Until(() => GameHost.Find("WindowWarning/label_title")?.GetComponent<UILabel>().text == "通信エラー", 30));
	}

	[Fact]
	public void NoAnswerTimesOutAfterTheRetries()
	{
		// A short timeout keeps the retries quick, and each attempt reaches the listener, so the
		// request count equals retryCount.
		NwConfig.timeoutSeconds = 0.5f;
		Assert.Equal(NetworkError.Timeout, Send(null).error);
		Assert.Equal(NwConfig.retryCount, requests.Count);
	}
}
