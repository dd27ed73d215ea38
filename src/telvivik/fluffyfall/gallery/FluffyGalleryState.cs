/*
 * Gallery phases from Disabled and MainMenu through GalleryOpening to Gallery and Preview.
 */
namespace telvivik.fluffyfall.gallery
{
	public enum FluffyGalleryState
	{
		Disabled,
		MainMenu,
		GalleryOpening,
		Gallery,
		Preview
	}
}
