// Stand-in for Unity IAP (UnityEngine.Purchasing): a local store that knows the configured products and answers every purchase unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Imitates Unity IAP with a local store: AddProduct gives each product StandInStore's fixed
	/// price and currency, and Initialize hands the listener one StandInStore as controller and
	/// extension provider. Purchases fail as cancelled unless ApproveNextPurchase is set. Unlike
	/// Unity IAP, which waits on the platform store, each callback here runs before the call that
	/// caused it returns.
	/// </summary>
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class AppleAppStore { public const string Name = "AppleAppStore"; }

	/// <summary>A product's id on each store, by store name.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores) {
				byStore[store] = id;
			}
		}

		internal string For(string store, string fallback)
		{
			string id;
			return byStore.TryGetValue(store, out id) && !string.IsNullOrEmpty(id) ? id : fallback;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string store = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer ? AppleAppStore.Name : GooglePlay.Name;
			string storeId = storeIDs == null ? id : storeIDs.For(store, id);
			products.Add(new Product(new ProductDefinition(id, storeId, type), new ProductMetadata(StandInStore.LocalizedPrice, StandInStore.IsoCurrencyCode)));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public string localizedPriceString { get; private set; }

		public ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
		{
			this.localizedPrice = localizedPrice;
			this.isoCurrencyCode = isoCurrencyCode;
			// Unlike Unity IAP, whose price string comes formatted from the store, this is always
			// two decimals and the code, e.g. "0.99 EUR".
			localizedPriceString = localizedPrice.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + isoCurrencyCode;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			availableToPurchase = true;
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; private set; }

		internal ProductCollection(Product[] all) { this.all = all; }

		public Product WithID(string id)
		{
			return all.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0) {
				Debug.Log("[Purchasing] initialization failed: no product");
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			Debug.Log("[Purchasing] initialized with " + string.Join(", ", builder.products.Select(p => p.definition.id + " (" + p.definition.storeSpecificId + ")")));
			var store = new StandInStore(listener, builder.products.ToArray());
			listener.OnInitialized(store, store);
		}
	}

	/// <summary>
	/// The local store: purchases are answered unpaid (cancelled by the user). No payment exists here.
	/// </summary>
	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		/// <summary>The price every product is shown at.</summary>
		public static decimal LocalizedPrice = 0.99m;
		public static string IsoCurrencyCode = "EUR";
		/// <summary>FOR TESTS ONLY (the start never sets it): the next purchase is approved and handed to ProcessPurchase with a receipt.</summary>
		public static bool ApproveNextPurchase;

		private readonly IStoreListener listener;

		public ProductCollection products { get; private set; }

		internal StandInStore(IStoreListener listener, Product[] products)
		{
			this.listener = listener;
			this.products = new ProductCollection(products);
		}

		public void InitiatePurchase(Product product)
		{
			if (!ApproveNextPurchase) {
				Debug.Log("[Purchasing] purchase of " + product.definition.id + " cancelled: unpaid");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
				return;
			}
			ApproveNextPurchase = false;
			product.transactionID = Guid.NewGuid().ToString();
			product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
			Debug.Log("[Purchasing] purchase of " + product.definition.id + " approved (test), transaction " + product.transactionID);
			// The result is only logged: a Pending purchase is not kept and offered again, as
			// Unity IAP does until it is confirmed.
			var result = listener.ProcessPurchase(new PurchaseEventArgs(product));
			Debug.Log("[Purchasing] purchase of " + product.definition.id + " processed: " + result);
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return (T)(IStoreExtension)this;
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			Debug.Log("[Purchasing] restore transactions: nothing to restore");
			// Nothing is replayed to ProcessPurchase, unlike an App Store restore, which sends
			// each restored purchase there first.
			callback(true);
		}
	}
}
