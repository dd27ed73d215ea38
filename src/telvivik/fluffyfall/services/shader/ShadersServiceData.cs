/*
 * Settings asset holding the menu, game and gatcha shader variant collections that ShadersService
 * warms up.
 */
using UnityEngine;
using quarefen.core;

namespace telvivik.fluffyfall.services.shader
{
    [CreateAssetMenu(menuName = "Services/Shaders Service Data")]
	public class ShadersServiceData : ServiceSettings
	{
		public ShaderVariantCollection menuShaders;
		public ShaderVariantCollection gameShaders;
		public ShaderVariantCollection gatchaShaders;
	}
}
