using System;
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.loca
{
	/// <summary>
	/// The texts of one language, by key.
	/// </summary>
	[CreateAssetMenu(menuName = "Data/Translation table")]
	public class TranslationTable : ScriptableObject
	{
		public List<Entry> texts = new List<Entry>();

		[Serializable]
		public class Entry
		{
			public string key;
			public string text;
		}
	}
}
