// Stand-in of the game's server (the real one is not rebuilt), on 127.0.0.1 at the port its command line gives.
// Any POST: reads form field "s", the client's request (URL-safe Base64 of zero-padded 3DES-ECB JSON) and
// answers in the same scheme {"code": <the request's "code", else 0>, "data": <the request>}, an echo.
// Any GET: the files of the folder its command line gives (the current one by default), byte ranges honoured.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class GameServer
{
	// The key the client wraps its requests with (ServerCommunicate).
	const string Key = "REPLACE_WITH_3DES_KEY_24";

	public static void Main(string[] args)
	{
		Start(args).WaitForShutdown();
	}

	// args: port [folder]
	public static WebApplication Start(string[] args)
	{
		WebApplicationBuilder builder = WebApplication.CreateBuilder();
		builder.Logging.ClearProviders();
		builder.WebHost.UseUrls("http://127.0.0.1:" + args[0]);
		WebApplication app = builder.Build();
		string folder = Path.GetFullPath(args.Length > 1 ? args[1] : ".");
		app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(folder), ServeUnknownFileTypes = true });
		app.Run(async (HttpContext context) =>
		{
			if (!HttpMethods.IsPost(context.Request.Method))
			{
				context.Response.StatusCode = 404;
				return;
			}
			IFormCollection form = await context.Request.ReadFormAsync();
			JsonNode request = JsonNode.Parse(Unwrap(form["s"]));
			JsonNode code = request["code"];
			JsonObject reply = new JsonObject { ["code"] = code != null ? code.DeepClone() : 0, ["data"] = request };
			await context.Response.WriteAsync(Wrap(reply.ToJsonString()));
		});
		app.StartAsync().Wait();
		return app;
	}

	static string Wrap(string json)
	{
		byte[] data = Cipher().EncryptEcb(Encoding.UTF8.GetBytes(json), PaddingMode.Zeros);
		return Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_');
	}

	static string Unwrap(string text)
	{
		byte[] data = Convert.FromBase64String(text.Replace('-', '+').Replace('_', '/'));
		return Encoding.UTF8.GetString(Cipher().DecryptEcb(data, PaddingMode.Zeros)).TrimEnd('\0');
	}

	static TripleDES Cipher()
	{
		TripleDES des = TripleDES.Create();
		des.Key = Encoding.UTF8.GetBytes(Key);
		return des;
	}
}
