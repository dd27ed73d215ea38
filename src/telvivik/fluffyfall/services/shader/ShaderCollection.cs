/*
 * Three shader groupings named after the menu, game and gatcha contexts.
 */
namespace telvivik.fluffyfall.services.shader
{
	public enum ShaderCollection
	{
		menu,
		game,
		gatcha
	}
}
