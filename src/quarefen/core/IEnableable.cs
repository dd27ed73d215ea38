/*
 * One read-write flag that lets any implementer be switched on or off.
 */
namespace quarefen.core
{
	public interface IEnableable
	{
		bool IsEnabled { get; set; }
	}
}
