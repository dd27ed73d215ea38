/*
 * Warms up one of three shader variant collections, chosen by a ShaderCollection value and taken
 * from ShadersServiceData.
 */
using UnityEngine;
using quarefen.core;

namespace telvivik.fluffyfall.services.shader
{
	public class ShadersService : Service<ShadersServiceData>
	{
		protected override void DoInit()
		{

		}

		public void WarmupCollection(ShaderCollection shaderCollection)
        {
            ShaderVariantCollection collection;
			switch (shaderCollection)
			{
                case ShaderCollection.game:
                    collection = settings.gameShaders;
                    break;
                case ShaderCollection.menu:
                    collection = settings.menuShaders;
                    break;
                case ShaderCollection.gatcha:
                    collection = settings.gatchaShaders;
                    break;
                // Any other value leaves no collection, so nothing is warmed.
                default:
                    collection = null;
                    break;


			}
			// Unity's bool conversion is false for a missing or destroyed collection, and
			// isWarmedUp prevents warming the same collection twice.
			if (collection && !collection.isWarmedUp)
			{
				collection.WarmUp();
			}
        }
	}
}
