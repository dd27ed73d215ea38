/*
 * Sells and restores skin unlocks through Unity IAP, registering each configured skin as a
 * non-consumable product keyed by its name. Init starts store initialization when online;
 * otherwise it subscribes to connectivity changes and answers its callback at once. The pending
 * initCallback is later fired by OnInitialized, OnInitializeFailed or an already-initialized
 * InitializePurchasing. BuyNonConsumable records the skin and starts the purchase, and
 * ProcessPurchase then validates the receipt, saves the skin, reports it and calls
 * OnPurchaseCompleted.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Analytics;

using quarefen.core;

using quarefen.tools.networking;

using telvivik.fluffyfall.ui;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;

namespace telvivik.fluffyfall.iap {
	public class IAPManager : MonoBehaviour, IStoreListener {

		/// <summary>
		/// INSTANCE ///////////////////////////
		private static IAPManager instance;
		/// <summary>
		/// When false, BuyNonConsumable shows a popup and reports failure instead of contacting the
		/// store.
		/// </summary>
		[SerializeField] private bool isIAPActivated;
		
		/// <summary>
		/// Static, so an initialized store outlives any single instance; IsInitialized needs both
		/// of these to be non-null.
		/// </summary>
		private static IStoreController m_StoreController;
		private static IExtensionProvider m_StoreExtensionProvider;

		private FluffiesSkins skinsConfiguration;

		/// <summary>
		/// Searches the scene when Awake has not registered an instance, and may still return null
		/// after logging a warning.
		/// </summary>
		public static IAPManager Instance {
			get {
				if(!instance) {
					instance = FindObjectOfType(typeof(IAPManager)) as IAPManager;
					
					if (!instance) {
						Kilogger.Warn("There is no IAPManager but one script is trying to access it");
					}
				}

				return instance;
			}
		}
		//////////////////////////////////////

		#region UNITY
		private void Awake () {
			// Keeps the first registered instance and destroys the game object of any later one.
			if (instance != null) {
				if (instance != this) {
					Destroy(this.gameObject);
				}
			} else {
				instance = this;
			}
			DontDestroyOnLoad(this.gameObject);
		}
		#endregion

		#region SETUP
		/// <summary>
		/// Requires DataManager skins to be loaded, since InitializePurchasing reads them.
		/// </summary>
		public void Init(Action callback) {
			initCallback = callback;
			skinsConfiguration = DataManager.Instance.Skins;

			// The else branch runs both when offline and when the store is already initialized,
			// and answers the caller immediately. initCallback is cleared there so it cannot fire
			// a second time.
			if(m_StoreController == null &&
				InternetConnectivityChecker.Instance.IsConnectedToInternet) {
				InitializePurchasing();
			} else {
				// Removing the handler before adding it keeps repeated Init calls from subscribing
				// it more than once.
				InternetConnectivityChecker.Instance.OnConnectionStatusChanged -= InitializeAfterConnection;
				InternetConnectivityChecker.Instance.OnConnectionStatusChanged += InitializeAfterConnection;

				if(callback != null) {
					callback();
					initCallback = null;
				}
			}
		}

		private void InitializeAfterConnection (bool connected) {
			if (connected) {
				InitializePurchasing();
			}
		}

		/// <summary>
		/// When already initialized, this only flushes the pending callback. Otherwise the result
		/// arrives asynchronously in OnInitialized or OnInitializeFailed.
		/// </summary>
		public void InitializePurchasing () {
			if(IsInitialized()) {
				if (initCallback != null) {
					initCallback();
					initCallback = null;
				}
				return;
			}

			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			IDs ids = null;

			// Each skin.name becomes the generic product ID, mapped to the skin's Google Play and
			// App Store IDs. BuyProductID, ProcessPurchase and GetProductPrice look products up by
			// that name.
			foreach(Skin skin in skinsConfiguration.skins) {
				ids = new IDs {
					{ skin.androidIAPID, GooglePlay.Name },
					{ skin.iosIAPID, AppleAppStore.Name }
				};
				
				builder.AddProduct(skin.name, ProductType.NonConsumable, ids);
			}

			UnityPurchasing.Initialize(this, builder);
		}

		/// <summary>
		/// Side effect: this unsubscribes the connectivity handler, so after any call a
		/// reconnection no longer starts initialization.
		/// </summary>
		public bool IsInitialized () {
			InternetConnectivityChecker.Instance.OnConnectionStatusChanged -= InitializeAfterConnection;
			return m_StoreController != null && m_StoreExtensionProvider != null;
		}

		/// <summary>
		/// Runs when the unavailable popup is dismissed, reporting failure with an empty GUID.
		/// </summary>
		private void IAPNotActivatedPopupCallback () {
			OnPurchaseCompleted(false, string.Empty);
		}
		
		public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
			Kilogger.Info("OnInitialized: PASS");
			
			m_StoreController = controller;
			m_StoreExtensionProvider = extensions;
			
			if(initCallback != null) {
				initCallback();
				initCallback = null;
			}
		}
		
		public void OnInitializeFailed (InitializationFailureReason error) {
			Kilogger.Error("OnInitializeFailed InitializationFailureReason:" + error);
			if(initCallback != null) {
				initCallback();
				initCallback = null;
			}
		}

		/// <summary>
		/// Restoring is supported only on Apple platforms. onRestoreCompleted is not called
		/// elsewhere, nor when the store is not initialized.
		/// </summary>
		public void RestorePurchases(Action onRestoreCompleted){
			if(!IsInitialized()) {
				Kilogger.Error("IAPMANAGER :: RestorePurchases FAIL. Not initialized.");
				return;
			}

			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				Kilogger.Info("IAPMANAGER :: RestorePurchases started ...");
				// Clearing the purchase callback stops restored transactions, which arrive through
				// ProcessPurchase, from answering an earlier buyer.
				OnPurchaseCompleted = null;
				var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
				apple.RestoreTransactions((result) => {
					if(result) {
						Kilogger.Info("IAPMANAGER :: RestorePurchases completed");
					} else {
						Kilogger.Error("IAPMANAGER :: RestorePurchases failed");
					}
					if(onRestoreCompleted != null) {
						onRestoreCompleted();
					}
				});
			}
			else
			{
				Kilogger.Error("IAPMANAGER :: RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			}
		}
		
		#endregion

		#region PURCHASING
		
		/// <summary>
		/// callback receives (success, skin GUID). It stays assigned until replaced, so later store
		/// events also invoke it.
		/// </summary>
		public void BuyNonConsumable (Skin skinToPurchase, Action<bool, string> callback) {
			SaveService saveService = Services.GetService<SaveService>();

			OnPurchaseCompleted = callback;

			if(isIAPActivated) {
				// Marks the skin as bought in this session, so ProcessPurchase can tell it apart
				// from a restored transaction.
				purchasedSkins.Add(skinToPurchase);
				BuyProductID(skinToPurchase.name);
			} else {
				UIManager.Instance.Popup.DisplayPopup(DataManager.Instance.Translation["AVAILABLE SOON"], DataManager.Instance.Translation["OK"], IAPNotActivatedPopupCallback);
			}
		}

		void BuyProductID (string productId) {
			Kilogger.Info("IsInitialized : " + IsInitialized() + " store controller : " + m_StoreController);

			if (IsInitialized()) {

				Product product = m_StoreController.products.WithID(productId);
				
				// On either failure branch no store event follows, so OnPurchaseCompleted is not
				// called.
				if (product != null && product.availableToPurchase) {
					Kilogger.Info(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
					m_StoreController.InitiatePurchase(product);
				} else {
					Kilogger.Error("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			} else {
				Kilogger.Error("BuyProductID FAIL. Not initialized.");
			}
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
			Kilogger.Info("IAP :: Process Purchase " + args.purchasedProduct.definition.id);
			IPurchaseReceipt[] results = null;
			bool validPurchase = true;
			SaveService saveService = Services.GetService<SaveService>();

			// Validate throws IAPSecurityException for a receipt that fails verification, and that
			// case is treated as an invalid purchase.
			var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

			try {
				results = validator.Validate(args.purchasedProduct.receipt);
			} catch (IAPSecurityException) {
				Kilogger.Error("Invalid receipt, not unlocking content");
				validPurchase = false;
			}

			if(validPurchase) {
				bool purchaseIsRecognized = false;
				string purchasedSkinGUID = string.Empty;

				foreach(Skin skin in skinsConfiguration.skins) {
					if (String.Equals(args.purchasedProduct.definition.id, skin.name, StringComparison.Ordinal)) {
						Kilogger.Info(string.Format("ProcessPurchase: PASS. Product: '{0}'", skin.name));
						purchaseIsRecognized = true;
						purchasedSkinGUID = skin.guid;

						// The skin is added to the save and written before reporting, whether the
						// transaction is new or restored.
						bool doSaveFile = saveService.Save.AddSkin(skin, true, true);
						
						saveService.SaveGame((result) => { }, true);

						// If several entries match, the last one is taken and only it is removed.
						Skin skinOwner = null;
						foreach(Skin smw in purchasedSkins) {
							if(smw.guid == skin.guid) {
								skinOwner = smw;
							}
						}

						// A match means BuyNonConsumable started this purchase, so it is reported
						// with the store's localized price. Otherwise it is a restored or replayed
						// transaction, reported with a zero price only when AddSkin returned true.
						if(skinOwner != null) {
							purchasedSkins.Remove(skinOwner);

							telvivik.fluffyfall.ads.AdsManager.Instance.IAPdone(skin.name,(float)m_StoreController.products.WithID(skin.name).metadata.localizedPrice, false, m_StoreController.products.WithID(skin.name).metadata.isoCurrencyCode);
							Analytics.Transaction(args.purchasedProduct.definition.id, 0.99M, "EUR", args.purchasedProduct.receipt, null, true);
						} else if(doSaveFile) {
							telvivik.fluffyfall.ads.AdsManager.Instance.IAPdone(skin.name, 0f, true, m_StoreController.products.WithID(skin.name).metadata.isoCurrencyCode);
						}

						break;
					}
				}

				if(!purchaseIsRecognized) {
					Kilogger.Error(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
				}


				// Valid and recognized gives (true, guid). Valid but unknown gives (false, empty
				// string).
				if(OnPurchaseCompleted != null) {
					OnPurchaseCompleted(purchaseIsRecognized, purchasedSkinGUID);
				}
			} else {
				if(OnPurchaseCompleted != null) {
					OnPurchaseCompleted(false, null);
				}
			}

			// Complete is returned in every branch, even for an invalid receipt, so the store
			// treats the transaction as finished and does not redeliver it.
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason) {
			Kilogger.Error(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
			if(OnPurchaseCompleted != null) {
				OnPurchaseCompleted(false, null);
			}
		}

		/// <summary>
		/// Returns an empty string until the store is initialized, or when no product matches the
		/// skin's name.
		/// </summary>
		public string GetProductPrice(Skin skin) {
			if (m_StoreController != null) {
				return m_StoreController.products.WithID(skin.name) != null ? m_StoreController.products.WithID(skin.name).metadata.localizedPriceString : string.Empty;
			} else {
				return string.Empty;
			}
		}

		#endregion

		/// <summary>
		/// Skins whose purchase was started but not yet processed; only ProcessPurchase removes
		/// entries.
		/// </summary>
		List<Skin> purchasedSkins = new List<Skin>();

		Action<bool, string> OnPurchaseCompleted;
		Action initCallback;
		static Action<bool> vw;
	}
}
