using System;
using System.Collections.Generic;
using UnityEngine;
using quarefen.core;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.services.save;

namespace telvivik.fluffyfall.loca
{
	/// <summary>
	/// Texts of the current language, read from the table at Resources "Translations/&lt;language&gt;".
	/// A language without a table, or a key missing from it, falls back to English, then to the
	/// key itself. Arguments replace {0}, {1}... in the text.
	/// </summary>
	public class Translation
	{
		private const string TABLES_PATH = "Translations/";

		private Dictionary<string, string> defaultTexts;
		private Dictionary<string, string> texts;

		public event Action OnLanguageChanged;

		public Translation()
		{
			defaultTexts = LoadTexts(Settings.Language.eng) ?? new Dictionary<string, string>();
			texts = defaultTexts;
		}

		public string this[string key]
		{
			get { return GetTranslation(key); }
		}

		public string GetTranslation(string key, params string[] args)
		{
			string text;
			if (!texts.TryGetValue(key, out text) && !defaultTexts.TryGetValue(key, out text))
			{
				Kilogger.Warn("TRANSLATION :: NO TEXT FOR KEY " + key);
				text = key;
			}
			return args.Length > 0 ? string.Format(text, args) : text;
		}

		/// <summary>
		/// Also keeps the language in the global settings, saved with them.
		/// </summary>
		public void SetLanguage(Settings.Language language)
		{
			Kilogger.Info("TRANSLATION :: SET LANGUAGE " + language);
			texts = LoadTexts(language) ?? defaultTexts;
			Services.GetService<SaveService>().Global.content.settings.language = language;
			OnLanguageChanged?.Invoke();
		}

		private Dictionary<string, string> LoadTexts(Settings.Language language)
		{
			TranslationTable table = Resources.Load<TranslationTable>(TABLES_PATH + language);
			if (table == null)
			{
				return null;
			}
			var result = new Dictionary<string, string>();
			foreach (var entry in table.texts)
			{
				result[entry.key] = entry.text;
			}
			return result;
		}
	}
}
