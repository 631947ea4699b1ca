using System.Collections.Generic;
using Client.Framework.Core;
using LitJson;
using UnityEngine;

namespace Client.Framework.Localization
{
	/// <summary>
	/// Texts by key from Texts/Localize/{language}, a JSON object of key to text; English when the
	/// device's language has no table. A missing key gives "".
	/// </summary>
	public class LocalizeManager : GameSingleton<LocalizeManager>
	{
		private const string TablePath = "Texts/Localize/";
		private const string DefaultLang = "en";

		private Dictionary<string, string> texts;
		private string lang;

		public override void Initialize()
		{
			if (texts != null)
			{
				return;
			}
			lang = Application.systemLanguage == SystemLanguage.Japanese ? "ja" : DefaultLang;
			var table = Resources.Load<TextAsset>(TablePath + lang);
			if (table == null)
			{
				lang = DefaultLang;
				table = Resources.Load<TextAsset>(TablePath + lang);
			}
			texts = JsonMapper.ToObject<Dictionary<string, string>>(table.text);
		}

		public string GetText(string key, params object[] args)
		{
			string text;
			if (key == null || !texts.TryGetValue(key, out text))
			{
				return "";
			}
			return args.Length > 0 ? string.Format(text, args) : text;
		}

		public bool IsExist(string key)
		{
			return texts.ContainsKey(key);
		}

		/// <summary>
		/// The language of the loaded table, such as "en".
		/// </summary>
		public string GetCurrentShortLang()
		{
			return lang;
		}
	}
}
