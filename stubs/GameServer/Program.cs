// Stand-in for the game's server (not the real server): an HTTP listener on the settings file's URL that
// keeps users in memory and answers every ServerRequest/Server request with ServerPacket JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			using (Host host = Start())
			{
				Console.WriteLine("GameServer (stand-in) listening on " + host.Url + " - Ctrl+C to stop");
				ManualResetEvent quit = new ManualResetEvent(false);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
				quit.WaitOne();
			}
			return 0;
		}

		/// <summary>
		/// Starts a server with empty state on the URL of Resources/settings.json (beside this assembly or the
		/// calling program). Dispose (or Stop) the returned host to close it.
		/// </summary>
		public static Host Start()
		{
			return new Host(Settings.ServerUrl(), new Game());
		}
	}

	/// <summary>The running listener; its Game holds the users. Stop/Dispose closes the port.</summary>
	public sealed class Host : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly Thread thread;
		volatile bool running = true;

		public string Url { get; private set; }
		public Game Game { get; private set; }

		internal Host(string url, Game game)
		{
			Url = url;
			Game = game;
			listener.Prefixes.Add(url);
			listener.Start();
			thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			thread.Start();
			game.Room = new RaceRoom(game);
		}

		void Loop()
		{
			while (running)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { if (!running) return; continue; }
				try { Serve(ctx); }
				catch (Exception e) { Console.Error.WriteLine("GameServer: " + e); }
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			string action = ctx.Request.Url.AbsolutePath.Trim('/');
			Dictionary<string, string> form = Forms.Read(ctx.Request);
			string body;
			lock (Game)
			{
				body = Game.Handle(action, form).ToJsonString();
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			ctx.Response.StatusCode = 200;
			ctx.Response.ContentType = "application/json; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.OutputStream.Close();
		}

		public void Stop()
		{
			if (!running) return;
			running = false;
			try { listener.Stop(); listener.Close(); } catch (Exception) { }
			thread.Join(2000);
			Game.Room.Stop();
		}

		public void Dispose() { Stop(); }
	}

	static class Settings
	{
		public static string ServerUrl()
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", "settings.json");
			JsonNode settings = JsonNode.Parse(File.ReadAllText(path));
			string url = (string)settings["serverUrl"];
			return url.EndsWith("/") ? url : url + "/";
		}

		/// <summary>The race room's port (RaceRoom).</summary>
		public static int SocketPort()
		{
			return (int)JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "settings.json")))["socketPort"];
		}
	}

	/// <summary>Form fields of a request: query string, url-encoded body or multipart body.</summary>
	static class Forms
	{
		public static Dictionary<string, string> Read(HttpListenerRequest req)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			AddUrlEncoded(form, req.Url.Query.TrimStart('?'));
			if (!req.HasEntityBody) return form;
			string body;
			using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
			string type = req.ContentType ?? string.Empty;
			int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
				AddMultipart(form, body, type.Substring(b + 9).Trim('"'));
			else
				AddUrlEncoded(form, body);
			return form;
		}

		static void AddUrlEncoded(Dictionary<string, string> form, string s)
		{
			foreach (string pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				string v = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
				form[k] = v;
			}
		}

		static void AddMultipart(Dictionary<string, string> form, string body, string boundary)
		{
			foreach (string part in body.Split("--" + boundary))
			{
				int headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (headEnd < 0) continue;
				string head = part.Substring(0, headEnd);
				int n = head.IndexOf("name=\"", StringComparison.Ordinal);
				if (n < 0) continue;
				string name = head.Substring(n + 6, head.IndexOf('"', n + 6) - n - 6);
				string value = part.Substring(headEnd + 4);
				if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
				form[name] = value;
			}
		}
	}

	/// <summary>The form of one request, with typed reads.</summary>
	public sealed class Request
	{
		readonly Dictionary<string, string> form;
		public Request(Dictionary<string, string> form) { this.form = form; }

		public bool Has(string k) { return form.ContainsKey(k) && form[k] != null; }
		public string Str(string k, string def = null) { string v; return form.TryGetValue(k, out v) ? v : def; }
		public int Int(string k, int def = 0)
		{
			string v = Str(k);
			int i;
			if (v != null && int.TryParse(v, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out i)) return i;
			double d;
			if (v != null && double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return (int)d;
			return def;
		}
		public double Num(string k, double def = 0)
		{
			string v = Str(k);
			double d;
			return v != null && double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : def;
		}
		public bool Bool(string k, bool def = false)
		{
			string v = Str(k);
			if (v == null) return def;
			return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
		}
		public JsonNode Json(string k)
		{
			string v = Str(k);
			if (string.IsNullOrEmpty(v)) return null;
			try { return JsonNode.Parse(v); } catch (JsonException) { return null; }
		}
	}

	/// <summary>ServerPacket JSON: {"resultOp","errorCode","errorMsg","data"}.</summary>
	public static class Packet
	{
		public static JsonObject Ok(JsonNode data)
		{
			return new JsonObject { ["resultOp"] = true, ["errorCode"] = 0, ["errorMsg"] = string.Empty, ["data"] = data };
		}

		/// <summary>A refusal; data is the default of the caller's T where T is a value type (LitJson cannot put null there).</summary>
		public static JsonObject Fail(int code, string msg, JsonNode data = null)
		{
			return new JsonObject { ["resultOp"] = false, ["errorCode"] = code, ["errorMsg"] = msg, ["data"] = data };
		}
	}
}
