// The start: plays the engine's part for one login request to the game server.
// Arguments: account [server address, else GameSetting.URLServer]
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

class Program
{
	static bool done;

	static void Main(string[] args)
	{
		PlayerPrefs.SetString("URL", args.Length > 1 ? args[1] : GameSetting.URLServer);
		ServerCommunicate.AddException("ConnectError", "ClearSend", delegate(string data)
		{
			Console.WriteLine("Connect error: " + data);
			done = true;
		});

		Hashtable data = new Hashtable();
		data["account"] = args.Length > 0 ? args[0] : "guest";
		ServerCommunicate.CreateCommunicate("Login", ServerCommunicate.URL.Login, data, delegate(string reply)
		{
			Console.WriteLine("Reply: " + reply);
			done = true;
		});

		while (!done)
		{
			Application.RunFrame(0.02f);
			Thread.Sleep(20);
		}
	}
}
