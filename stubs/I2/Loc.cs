// Replacement for the I2 localization package (I2.Loc): terms per language read from data/Localization.json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		const string LanguageKey = "I2 Language";
		static Dictionary<string, Dictionary<string, string>> languages;

		static Dictionary<string, Dictionary<string, string>> Languages
		{
			get
			{
				if (languages == null)
				{
					string file = Path.Combine(Application.dataPath, "Localization.json");
					languages = File.Exists(file)
						? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file))
						: new Dictionary<string, Dictionary<string, string>>();
				}
				return languages;
			}
		}

		public static string CurrentLanguage
		{
			get
			{
				string chosen = PlayerPrefs.GetString(LanguageKey, "");
				return Languages.ContainsKey(chosen) ? chosen : Languages.Keys.FirstOrDefault() ?? "English";
			}
			set
			{
				if (Languages.ContainsKey(value)) PlayerPrefs.SetString(LanguageKey, value);
			}
		}

		// A term with no translation shows as the term itself.
		public static string GetTermTranslation(string term)
		{
			Dictionary<string, string> terms;
			string text;
			if (term != null && Languages.TryGetValue(CurrentLanguage, out terms) && terms.TryGetValue(term, out text)) return text;
			return term;
		}
	}

	public static class ScriptLocalization
	{
		public static string Get(string term)
		{
			return LocalizationManager.GetTermTranslation(term);
		}
	}

	public class SetLanguage : MonoBehaviour
	{
		public string _Language;

		public void OnClick()
		{
			LocalizationManager.CurrentLanguage = _Language;
		}
	}
}
