/*
 * Error codes delivered to IPublishingListener.OnError together with a message string.
 */
namespace PublishingSDK
{
	public enum SDKErrorCode
	{
		ERROR_LOADING_NATIVE_LIBRARY,
		SDK_NOT_READY,
		INVALID_PARAMETERS,
		SDK_IS_CLOSED
	}
}
