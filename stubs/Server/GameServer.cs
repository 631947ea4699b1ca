// Stand-in for the game's own server (the https://studio.example/api/ endpoints): an HTTP server on
// 127.0.0.1 that answers the form POSTs the game sends, in the reply texts its callers parse
// ("value=...", "url=...", "invalid_password"), keeping users, gem balances, transfer passwords,
// compensation grants and the latest app version in server.json, in a folder of its own
// (UNITY_SERVER_DATA_PATH points it elsewhere), read on Start and written when they change; stage
// progress reports are accepted.
// UNITY_HOST_MAP="studio.example=127.0.0.1:PORT" sends the game's requests here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Headless
{
	public class GameServer
	{
		/// <summary>What the server keeps between runs.</summary>
		class State
		{
			public Dictionary<string, int> Gems = new Dictionary<string, int>();
			public Dictionary<string, string> Passwords = new Dictionary<string, string>();
			public Dictionary<string, int> Grants = new Dictionary<string, int>();
			public int NextUser;
			public string LatestVersion, StoreUrl;
		}

		static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
		readonly object m_Lock = new object();
		readonly Random m_Random = new Random();
		HttpListener m_Listener;
		State m_State = new State();
		string m_File, m_Saved;

		/// <summary>The server's own folder: UNITY_SERVER_DATA_PATH, else one beside the device's saved data.</summary>
		static string DataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("UNITY_SERVER_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "zombie-crowd-server");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>Starts listening on a free port of 127.0.0.1 and returns the port.</summary>
		public int Start()
		{
			m_File = Path.Combine(DataPath, "server.json");
			m_Saved = File.Exists(m_File) ? File.ReadAllText(m_File) : null;
			if (m_Saved != null) m_State = JsonSerializer.Deserialize<State>(m_Saved, Json);
			for (int attempt = 0; ; attempt++)
			{
				int p = FreePort();
				var listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try { listener.Start(); }
				catch (HttpListenerException) when (attempt < 5) { continue; }
				m_Listener = listener;
				new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
				return p;
			}
		}

		public void Stop()
		{
			m_Listener?.Close();
			m_Listener = null;
		}

		/// <summary>Queues gems that the user's next compensation check receives.</summary>
		public void QueueGemGrant(string userId, int gems)
		{
			lock (m_Lock) { m_State.Grants[userId] = (m_State.Grants.TryGetValue(userId, out int g) ? g : 0) + gems; Save(); }
		}

		/// <summary>The version in the store: apps below it are asked to update at storeUrl.</summary>
		public void SetLatestVersion(string version, string storeUrl)
		{
			lock (m_Lock) { m_State.LatestVersion = version; m_State.StoreUrl = storeUrl; Save(); }
		}

		/// <summary>Writes the state to its file when it differs from what was last read or written.</summary>
		void Save()
		{
			if (m_File == null) return;
			string text = JsonSerializer.Serialize(m_State, Json);
			if (text == m_Saved) return;
			File.WriteAllText(m_File, text);
			m_Saved = text;
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Serve()
		{
			var listener = m_Listener;
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				string reply;
				using (var reader = new System.IO.StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					var form = ParseForm(reader.ReadToEnd());
					lock (m_Lock) { reply = Answer(context.Request.Url.AbsolutePath, form); Save(); }
				}
				context.Response.StatusCode = reply == null ? 404 : 200;
				byte[] body = Encoding.UTF8.GetBytes(reply ?? "not found");
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		static Dictionary<string, string> ParseForm(string body)
		{
			var form = new Dictionary<string, string>();
			foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				var kv = pair.Split('=', 2);
				form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
			}
			return form;
		}

		string Answer(string path, Dictionary<string, string> form)
		{
			string Field(string name) => form.TryGetValue(name, out var v) ? v : "";
			string user = Field("userid");
			switch (path)
			{
				case "/api/common/create_userid.php":
					return "value=" + DateTime.Now.ToString("yyMMdd-HHmm-") + (++m_State.NextUser).ToString("D4");
				case "/api/common/operationgemcheck.php":
					return "value=" + (m_State.Grants.TryGetValue(user, out int grant) ? grant : 0);
				case "/api/common/operationgemdelete.php":
					m_State.Grants.Remove(user);
					return "ok";
				case "/api/common/devicechangegenerate.php":
					if (user == "") return "invalid_user";
					string password;
					do password = m_Random.Next(10000000, 100000000).ToString(); while (m_State.Passwords.ContainsKey(password));
					m_State.Passwords[password] = user;
					return "value=" + password;
				case "/api/common/gemset.php":
					if (!int.TryParse(Field("value"), out int gems)) return null;
					m_State.Gems[user] = gems;
					return "ok";
				case "/api/common/devicechangeexecute.php":
					return m_State.Passwords.TryGetValue(Field("password"), out string owner) ? "value=" + owner : "invalid_password";
				case "/api/common/getgembalance.php":
					return "value=" + (m_State.Gems.TryGetValue(user, out int balance) ? balance : 0);
				case "/api/common/devciechangedelete.php":
					m_State.Passwords.Remove(Field("password"));
					return "ok";
				case "/api/common/forceupdate.php":
					return m_State.LatestVersion != null && Older(Field("current_version"), m_State.LatestVersion) ? "url=" + m_State.StoreUrl : "";
				case "/api/infection/stageprogress.php":
				case "/api/infection/stageprogress_version.php":
					return "ok";
				default:
					return null;
			}
		}

		/// <summary>Whether dotted version a is below b, part by part as numbers ("1.9" below "1.10").</summary>
		static bool Older(string a, string b)
		{
			var x = a.Split('.');
			var y = b.Split('.');
			for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
			{
				int.TryParse(i < x.Length ? x[i] : "0", out int xi);
				int.TryParse(i < y.Length ? y[i] : "0", out int yi);
				if (xi != yi) return xi < yi;
			}
			return false;
		}
	}
}
