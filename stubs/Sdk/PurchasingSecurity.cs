// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): there is no key, so every receipt is refused.
using System;

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	/// <summary>The Google Play key data: none is held.</summary>
	public static class GooglePlayTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	/// <summary>The Apple root certificate data: none is held.</summary>
	public static class AppleTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	public class CrossPlatformValidator
	{
		private readonly string appId;

		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
			appId = appBundleId;
		}

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			Debug.Log("[Purchasing] receipt for " + appId + " refused: no key to check it");
			throw new IAPSecurityException("No key to validate the receipt");
		}
	}
}
