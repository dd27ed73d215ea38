// Stand-in for the Facebook SDK (Facebook.Unity): initializes and logs app activations.
namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		/// <summary>
		/// onHideUnity is never called here, unlike in the Facebook SDK.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			UnityEngine.Debug.Log("[Facebook] initialized");
			onInitComplete?.Invoke();
		}

		public static void ActivateApp()
		{
			UnityEngine.Debug.Log("[Facebook] app activated");
		}
	}
}
