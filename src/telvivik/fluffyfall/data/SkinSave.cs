/*
 * Serializable per-skin flags; it has two shiny activation flags that the services.save.v1_0_13
 * SkinSave lacks.
 */
using System;

namespace telvivik.fluffyfall.data
{
	[Serializable]
	public struct SkinSave
	{
		public string skinId;

		public bool isNew;

		public bool isShiny;

		public bool isShinyActivated;

		public bool isShinyForPrevisualisationBeforeIAPActivated;

		public bool isOwnedByIAP;
	}
}
