/*
 * Like data.SkinSave, but without its two shiny activation flags.
 */
using System;

namespace telvivik.fluffyfall.services.save.v1_0_13
{
	[Serializable]
	public struct SkinSave
	{
		public string skinId;

		public bool isNew;

		public bool isShiny;

		public bool isOwnedByIAP;
	}
}
