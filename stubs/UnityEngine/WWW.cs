// Stand-in for the Unity engine's WWW: sends real HTTP on a background thread. UNITY_HOST_MAP
// ("host=127.0.0.1:port;...") sends a named host to another address, such as the server stand-in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public byte[] data { get { return new FormUrlEncodedContent(m_Fields).ReadAsByteArrayAsync().Result; } }
	}

	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		/// <summary>A GET of the URL.</summary>
		public WWW(string url) : this(url, (byte[])null) { }

		/// <summary>A POST of the form's fields, url-encoded.</summary>
		public WWW(string url, WWWForm form) : this(url, form.data) { }

		WWW(string url, byte[] postData)
		{
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			m_Task = Task.Run(async () =>
			{
				try
				{
					using var response = await s_Client.SendAsync(request);
					m_Bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e) { m_Error = e.GetBaseException().Message; }
			});
		}

		/// <summary>The URL with its host replaced as UNITY_HOST_MAP says; other URLs are left as they are.</summary>
		internal static string Redirect(string url)
		{
			var map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
			if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out var uri)) return url;
			foreach (var pair in map.Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				var parts = pair.Split('=', 2);
				if (parts.Length == 2 && string.Equals(parts[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
					return "http://" + parts[1].Trim() + uri.PathAndQuery;
			}
			return url;
		}

		/// <summary>Asked for the first time, it waits for the answer: the game sees a reply within a frame, so runs repeat.</summary>
		public bool isDone { get { m_Task.Wait(TimeSpan.FromSeconds(30)); return m_Task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? m_Error : null; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
	}
}
