using telvivik.fluffyfall.game;

namespace telvivik.fluffyfall.data
{
	/// <summary>
	/// One tube a gameplay setup can draw: its template, its chance curve over the score and its
	/// category, with the same shape as a TubesList item.
	/// </summary>
	[System.Serializable]
	public class TubeSetup : TubesList.TubeItem
	{
	}
}
