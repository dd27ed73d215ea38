/*
 * Permission kinds; CAMERA is the sole value and is numerically zero.
 */
namespace quarefen.permissions
{
	public enum PermissionType
	{
		CAMERA
	}
}
