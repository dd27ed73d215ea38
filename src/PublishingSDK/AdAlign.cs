/*
 * Nine ad anchor positions: the top, middle and bottom rows crossed with left, center and right.
 */
namespace PublishingSDK
{
	public enum AdAlign
	{
		TOP_LEFT,
		TOP_CENTER,
		TOP_RIGHT,
		MIDDLE_LEFT,
		CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT
	}
}
