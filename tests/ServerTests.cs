/*
 * Exercises ServerCommunicate's request queue and SCDownloader against HTTP on the loopback
 * address. The servers used are Host.ServerUrl, a port with no listener, a listener that never
 * answers, and a thread that sends one fixed reply. Exception handlers are registered once, by
 * code and action, in the static constructor, and each appends a line to the shared exceptions
 * list. The instance constructor clears that list and the send queue, so every test starts empty.
 * Replies are awaited with Host.RunUntil, and timeouts are reached by stepping frames with
 * Host.Frames.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

// J10 server requests and J9 downloads, against the server stand-in.
public class ServerTests
{
	static readonly List<string> exceptions = new List<string>();

	static ServerTests()
	{
		// Each handler receives a text about the failure, such as "network" for a refused
		// connection or "code : 7" for a server code 7.
		ServerCommunicate.AddException("ConnectError", "ClearSend", delegate(string data) { exceptions.Add("ConnectError " + data); });
		ServerCommunicate.AddException("7", "ReSend", delegate(string data) { exceptions.Add("ReSend " + data); });
		ServerCommunicate.AddException("LongTimeNoRequest", "None", delegate(string data) { exceptions.Add("LongTimeNoRequest " + data); });
		ServerCommunicate.AddException("TimeUp", "ClearSend", delegate(string data) { exceptions.Add("TimeUp " + data); });
	}

	public ServerTests()
	{
		exceptions.Clear();
		ServerCommunicate.ClearSendInfo();
	}

	/// <summary>
	/// fields must come in key, value pairs. The server URL is stored under "URL" before the Login
	/// request is queued.
	/// </summary>
	static ServerCommunicate.SendInfo Login(string server, List<string> replies, params object[] fields)
	{
		PlayerPrefs.SetString("URL", server);
		Hashtable data = new Hashtable();
		for (int i = 0; i < fields.Length; i += 2)
			data[fields[i]] = fields[i + 1];
		return ServerCommunicate.CreateCommunicate("Login", ServerCommunicate.URL.Login, data, delegate(string reply) { replies.Add(reply); });
	}

	static string Field(string reply, string name)
	{
		return JsonMapper.ToObject(reply)["data"][name].ToString();
	}

	[Fact]
	public void RepliesReachTheirCallbacksInQueueOrderAndRenewQueuedTokens()
	{
		List<string> replies = new List<string>();
		// The second request is sent with token old, but its reply carries new, the token from the
		// first request. So queued requests are updated before they go out.
		Login(Host.ServerUrl, replies, "account", "a", "token", "new");
		Login(Host.ServerUrl, replies, "account", "b", "token", "old");
		Assert.True(ServerCommunicate.HaveSend());

		Assert.True(Host.RunUntil(() => replies.Count == 2));
		Assert.Equal("0", JsonMapper.ToObject(replies[0])["code"].ToString());
		Assert.Equal(new[] { "a", "b" }, replies.Select(r => Field(r, "account")));
		Assert.Equal("new", Field(replies[1], "token"));
		Assert.False(ServerCommunicate.HaveSend());
		Assert.Empty(exceptions);
	}

	[Fact]
	public void AnExceptionCodeGoesToItsCallbackAndReSendGivesTheRequestsReplyToTheNewCallback()
	{
		List<string> replies = new List<string>();
		// A code field makes the server answer with that code. Code 7 is registered with ReSend,
		// so the queue stalls and neither request's callback runs.
		ServerCommunicate.SendInfo failed = Login(Host.ServerUrl, replies, "account", "a", "code", 7);
		Login(Host.ServerUrl, replies, "account", "b");
		Assert.True(Host.RunUntil(() => exceptions.Count == 1));
		Assert.Equal("ReSend code : 7", exceptions[0]);
		Assert.Empty(replies);

		// the server takes it this time
		failed.data.Remove("code");
		List<string> resent = new List<string>();
		Assert.True(ServerCommunicate.ReSendData(delegate(string reply) { resent.Add(reply); }));
		Assert.True(Host.RunUntil(() => replies.Count == 2));
		Assert.Equal("a", Field(resent.Single(), "account"));
		Assert.Equal(new[] { "a", "b" }, replies.Select(r => Field(r, "account")));
	}

	[Fact]
	public void AClosedPortGivesConnectError()
	{
		List<string> replies = new List<string>();
		// Nothing listens on this port. ConnectError is registered with ClearSend, so the queue is
		// emptied.
		Login("http://127.0.0.1:" + Host.FreePort() + "/", replies, "account", "a");
		Assert.True(Host.RunUntil(() => exceptions.Count == 1));
		Assert.Equal("ConnectError network", exceptions[0]);
		Assert.Empty(replies);
		Assert.False(ServerCommunicate.HaveSend());
	}

	[Fact]
	public void ASilentServerGivesLongTimeThenTimeUpAndLaterRequestsStillGoOut()
	{
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		try
		{
			List<string> replies = new List<string>();
			Login("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/", replies, "account", "a");
			// With one-second frames nothing is reported at 9 s, LongTimeNoRequest arrives by 11
			// s, and TimeUp arrives between 119 and 121 s.
			Host.Frames(9, 1f);
			Assert.Empty(exceptions);
			Host.Frames(2, 1f);
			Assert.Equal(new[] { "LongTimeNoRequest Connect long time" }, exceptions);
			Host.Frames(108, 1f);
			Assert.Single(exceptions);
			Host.Frames(2, 1f);
			Assert.Equal("TimeUp Connect Time up", exceptions.Last());

			// After TimeUp a new request still goes out and is answered, and LongTimeNoRequest is
			// reported again with the text cancel.
			Login(Host.ServerUrl, replies, "account", "b");
			Assert.True(Host.RunUntil(() => replies.Count == 1));
			Assert.Equal("b", Field(replies[0], "account"));
			Assert.Equal("LongTimeNoRequest cancel", exceptions.Last());
		}
		finally
		{
			silent.Stop();
		}
	}

	static void Download(SCDownloader downloader, string server, string name)
	{
		Assert.True(downloader.StartDownloadFile(server + name, name));
		// StartDownloadFile returns at once while the transfer runs in the background, so
		// bDownloading is polled for up to ten seconds.
		Assert.True(SpinWait.SpinUntil(() => !downloader.bDownloading, 10000));
	}

	[Fact]
	public void DownloadsAFileAndResumesAPartByRange()
	{
		// Neighbouring bytes differ, so a part written at the wrong offset changes the comparison.
		byte[] content = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
		File.WriteAllBytes(Path.Combine(Host.served, "pack.bin"), content);
		File.WriteAllBytes(Path.Combine(Host.served, "part.bin"), content);
		// The part file holds the first 1000 bytes. Resuming by Range must add only the remaining
		// 2000 to give the full 3000.
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "part.bin.downloadtemp"), content.Take(1000).ToArray());

		SCDownloader downloader = new SCDownloader();
		Download(downloader, Host.ServerUrl, "pack.bin");
		Assert.True(downloader.bDownloadComplete);
		Assert.Equal(1f, downloader.fDownloadPercent);
		Assert.Equal(content, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "pack.bin")));

		Download(downloader, Host.ServerUrl, "part.bin");
		Assert.Equal(content, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "part.bin")));
	}

	// A server that ignores Range and sends the whole file, with or without its length, then closes.
	static string WholeFileServer(byte[] content, bool withLength)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		new Thread(delegate()
		{
			using (TcpClient client = listener.AcceptTcpClient())
			{
				NetworkStream stream = client.GetStream();
				StreamReader request = new StreamReader(stream);
				// Request lines are read up to the blank line that ends the headers. Any Range
				// header is ignored, and the reply is 200 with the whole body.
				while (!string.IsNullOrEmpty(request.ReadLine())) {}
				// Without Content-Length the body ends only when the connection closes, which the
				// using block does after the write.
				byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\n" + (withLength ? "Content-Length: " + content.Length + "\r\n" : "") + "\r\n");
				stream.Write(head, 0, head.Length);
				stream.Write(content, 0, content.Length);
			}
			listener.Stop();
		}).Start();
		return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
	}

	[Fact]
	public void AWholeFileInPlaceOfTheRangeOrWithoutALengthIsKeptWhole()
	{
		byte[] content = Encoding.ASCII.GetBytes("the whole file");
		// The stale part must not survive a 200 reply: the saved file has to equal the server's
		// body exactly.
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "whole.bin.downloadtemp"), Encoding.ASCII.GetBytes("stale part"));

		SCDownloader downloader = new SCDownloader();
		Download(downloader, WholeFileServer(content, true), "whole.bin");
		Assert.Equal(content, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "whole.bin")));

		Download(downloader, WholeFileServer(content, false), "unsized.bin");
		Assert.True(downloader.bDownloadComplete);
		Assert.Equal(content, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "unsized.bin")));
	}

	[Fact]
	public void AMissingFileOrALockedPartGivesAnError()
	{
		SCDownloader downloader = new SCDownloader();
		Download(downloader, Host.ServerUrl, "missing.bin");
		Assert.False(downloader.bDownloadComplete);
		Assert.Contains("404", downloader.strError);
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "missing.bin")));

		// FileShare.None keeps the part file locked while the download runs, so the downloader
		// cannot write it.
		using (new FileStream(Path.Combine(Application.persistentDataPath, "locked.bin.downloadtemp"), FileMode.Create, FileAccess.Write, FileShare.None))
		{
			Download(downloader, Host.ServerUrl, "locked.bin");
		}
		Assert.False(downloader.bDownloadComplete);
		Assert.NotEmpty(downloader.strError);
	}
}
