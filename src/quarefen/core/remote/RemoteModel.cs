namespace quarefen.core.remote
{
	/// <summary>
	/// Base for remotely tunable data: subclasses hold public fields with their default values,
	/// each field overridden by the remote setting of the same name.
	/// </summary>
	public abstract class RemoteModel
	{
	}
}
