// Stand-in for the game's own server (the https://studio.example/api/ endpoints): an HTTP server on
// 127.0.0.1 that answers the form POSTs the game sends, in the reply texts its callers parse
// ("value=...", "url=...", "invalid_password"), keeping users, gem balances, transfer passwords,
// compensation grants and the latest app version in memory for the run; stage progress reports are
// accepted.
// UNITY_HOST_MAP="studio.example=127.0.0.1:PORT" sends the game's requests here.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Headless
{
	public class GameServer
	{
		readonly object m_Lock = new object();
		readonly Dictionary<string, int> m_Gems = new Dictionary<string, int>();
		readonly Dictionary<string, string> m_Passwords = new Dictionary<string, string>();
		readonly Dictionary<string, int> m_Grants = new Dictionary<string, int>();
		readonly Random m_Random = new Random();
		HttpListener m_Listener;
		int m_NextUser;
		string m_LatestVersion, m_StoreUrl;

		/// <summary>Starts listening on a free port of 127.0.0.1 and returns the port.</summary>
		public int Start()
		{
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
			lock (m_Lock) m_Grants[userId] = (m_Grants.TryGetValue(userId, out int g) ? g : 0) + gems;
		}

		/// <summary>The version in the store: apps below it are asked to update at storeUrl.</summary>
		public void SetLatestVersion(string version, string storeUrl)
		{
			lock (m_Lock) { m_LatestVersion = version; m_StoreUrl = storeUrl; }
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
					lock (m_Lock) reply = Answer(context.Request.Url.AbsolutePath, form);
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
					return "value=" + DateTime.Now.ToString("yyMMdd-HHmm-") + (++m_NextUser).ToString("D4");
				case "/api/common/operationgemcheck.php":
					return "value=" + (m_Grants.TryGetValue(user, out int grant) ? grant : 0);
				case "/api/common/operationgemdelete.php":
					m_Grants.Remove(user);
					return "ok";
				case "/api/common/devicechangegenerate.php":
					if (user == "") return "invalid_user";
					string password;
					do password = m_Random.Next(10000000, 100000000).ToString(); while (m_Passwords.ContainsKey(password));
					m_Passwords[password] = user;
					return "value=" + password;
				case "/api/common/gemset.php":
					if (!int.TryParse(Field("value"), out int gems)) return null;
					m_Gems[user] = gems;
					return "ok";
				case "/api/common/devicechangeexecute.php":
					return m_Passwords.TryGetValue(Field("password"), out string owner) ? "value=" + owner : "invalid_password";
				case "/api/common/getgembalance.php":
					return "value=" + (m_Gems.TryGetValue(user, out int balance) ? balance : 0);
				case "/api/common/devciechangedelete.php":
					m_Passwords.Remove(Field("password"));
					return "ok";
				case "/api/common/forceupdate.php":
					return m_LatestVersion != null && Older(Field("current_version"), m_LatestVersion) ? "url=" + m_StoreUrl : "";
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
