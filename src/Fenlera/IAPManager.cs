using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using DavinciConnector;

namespace Fenlera
{
	/// <summary>
	/// Base for a game-specific store layer: subclasses supply the product list, the server check
	/// and the Amazon flag, and this class runs Unity IAP around them.
	/// </summary>
	public abstract class IAPManager : MonoBehaviour, IStoreListener
	{
		public Action OnInitializeSuccess;
		public Action<InitializationFailureReason> OnInitializeFailure;
		protected Action<PurchaseResult> OnPurchaseResult;

		/// <summary>
		/// Static, so every IAPManager instance shares one store connection and initialization
		/// happens at most once per process.
		/// </summary>
		protected static IStoreController StoreController;
		protected static IExtensionProvider StoreExtensionProvider;

		// abstract methods for concrete implementation
		protected abstract void FetchCommerceProducts(Action onReceivedCommerceProducts);
		protected abstract List<CommerceProduct> GetAllCommerceProducts();
		protected abstract void ServerVerifyPurchase(CommerceProduct product, string receipt, string receiptTransactionId, int price, string currency, Action<bool> onServerVerificationSuccess);
		protected abstract bool IsAmazon();


		//---------------------------------------------------------------------------------------
		// MonoBehaviour
		//---------------------------------------------------------------------------------------
		private void Start()
		{
			// IAP setup waits for the product fetch, because the store catalog is built from that
			// list.
			FetchCommerceProducts(OnReceivedCommerceProducts);
		}


		//---------------------------------------------------------------------------------------
		// Init
		//---------------------------------------------------------------------------------------
		protected virtual void OnReceivedCommerceProducts()
		{
			var products = GetAllCommerceProducts();
			// An empty or null list stops here, so the store is never initialized and
			// IsInitialized stays false.
			if (products == null || products.Count == 0)
			{
				Debug.LogError($"{nameof(IAPManager)}: No CommerceProducts. Will not initialize IAP.");
				return;
			}

			if (StoreController == null)
			{
				InitializePurchasing();
			}
		}

		public virtual void InitializePurchasing()
		{
			Debug.Log($"{nameof(IAPManager)}: ...");

			// Already Initialized?
			if (IsInitialized())
			{
				Debug.LogWarning($"{nameof(IAPManager)}: Already initialized.");
				return;
			}

			// Have Products?
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			IList<CommerceProduct> products = GetAllCommerceProducts();
			// Both the foreign id and the name are registered, so a product can be found in the
			// store under either one; every product is registered as consumable.
			foreach (var commerceProduct in products)
			{
				if (!String.IsNullOrEmpty(commerceProduct.foreignId))
				{
					builder.AddProduct(commerceProduct.foreignId, ProductType.Consumable);
				}
				builder.AddProduct(commerceProduct.name, ProductType.Consumable);
			}

			// Initialize Unity IAP
			UnityPurchasing.Initialize(this, builder);
		}

		/// <summary>
		/// Unity IAP calls this once the store is ready; IsInitialized only turns true after both
		/// references are stored.
		/// </summary>
		public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Debug.Log($"{nameof(IAPManager)}: Initialized!");

			StoreController = controller;
			StoreExtensionProvider = extensions;

			if (OnInitializeSuccess != null)
			{
				OnInitializeSuccess.Invoke();
			}
		}

		public virtual void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.LogError($"{nameof(IAPManager)}: Failed to initialize. Reason:{error}");

			if (OnInitializeFailure != null)
			{
				OnInitializeFailure.Invoke(error);
			}
		}


		//---------------------------------------------------------------------------------------
		// IAP - Buy/Restore
		//---------------------------------------------------------------------------------------
		public virtual bool IsInitialized()
		{
			return StoreController != null && StoreExtensionProvider != null;
		}

		/// <summary>
		/// Only one purchase callback is kept, so starting a second purchase before the first
		/// reports replaces the first caller's callback.
		/// </summary>
		public virtual void PurchaseProduct(CommerceProduct commerceProduct, Action<PurchaseResult> onPurchaseResult)
		{
			if (!IsInitialized())
			{
				Debug.LogError($"{nameof(IAPManager)}: PurchaseProduct failed. IAP is not initialized.");
				// Reported at once, before the callback is stored, so later store events do not
				// reach this caller.
				onPurchaseResult(PurchaseResult.PurchasingUnavailable());
				return;
			}
			OnPurchaseResult = onPurchaseResult;

			var storeCommerceProductId = GetCommerceProductIdAvailableInStore(commerceProduct);
			Product product = StoreController.products.WithID(storeCommerceProductId);
			if (product == null || !product.availableToPurchase)
			{
				Debug.LogError($"{nameof(IAPManager)}: PurchaseProduct failed. Product {storeCommerceProductId} is null or not available for purchase.");
				onPurchaseResult(new PurchaseResult(false, commerceProduct, PurchaseFailureReason.ProductUnavailable));
				return;
			}

			Debug.Log($"{nameof(IAPManager)}: Initiating purchase for {storeCommerceProductId}");

			StoreController.InitiatePurchase(product);
		}

		/// <summary>
		/// Returns Complete whether or not local or server checks pass, so the store treats the
		/// transaction as finished and will not send it again.
		/// </summary>
		public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			Debug.Log(string.Format("PURCHASE PROCESSING: {0}", e.purchasedProduct.definition.id));

			try
			{
				if (!IsAmazon())
				{
					// Amazon receipts are skipped because this validator only handles Google Play
					// and Apple receipts; an invalid receipt throws and skips the server check.
					var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
					var result = validator.Validate(e.purchasedProduct.receipt);
				}

				// Ask your servers to also verify
				StartServerVerification(e.purchasedProduct);
			}
			catch (IAPSecurityException)
			{
				Debug.LogError($"{nameof(IAPManager)}: (IAPSecurityException) Invalid receipt. Will NOT attempt to verify on server.");
			}

			return PurchaseProcessingResult.Complete;
		}

		public virtual void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			Debug.LogError($"{nameof(IAPManager)}: OnPurchaseFailed: FAIL. Product: {product.definition.storeSpecificId}, PurchaseFailureReason: {failureReason}");

			// Uses the callback stored by the last PurchaseProduct call; it is null if no purchase
			// was started through this class.
			OnPurchaseResult(new PurchaseResult(false, GetCommerceProduct(product), failureReason));
		}

		protected virtual void StartServerVerification(Product product)
		{
			Debug.Log($"Receipt received for: {product.definition.id}");
			Debug.Log($"TransactionId: {product.transactionID}");

			var verificationString = GetVerificationString(product.receipt);
			var commerceProduct = GetCommerceProduct(product);
			// The price is sent in whole cents, with the currency code the store reported.
			ServerVerifyPurchase(commerceProduct, verificationString, product.transactionID, GetPriceCents(commerceProduct), product.metadata.isoCurrencyCode, success =>
			{
				if (success)
				{
					Debug.Log($"{nameof(IAPManager)}: Purchase verified by server.");
					OnPurchaseResult(new PurchaseResult(true, GetCommerceProduct(product)));
				}
				else
				{
					Debug.LogError($"{nameof(IAPManager)}: Purchase failed server verification.");
					OnPurchaseResult(new PurchaseResult(false, GetCommerceProduct(product), PurchaseFailureReason.SignatureInvalid));
				}
			});
		}

		/// <summary>
		/// Repacks the receipt's Payload "json" and "signature" fields into a new JSON object and
		/// Base64-encodes its UTF-8 bytes. Throws if the receipt or its Payload is not valid JSON.
		/// </summary>
		protected virtual string GetVerificationString(string receipt)
		{
			// The eventing from IAP changed, so instead of handling the IAP JSON here, so it mirrors other platforms, we
			// return Base 64, that we can simply pass back to the server across the board.
			var receiptJData = Newtonsoft.Json.Linq.JObject.Parse(receipt);
			var receiptData = (string)receiptJData["Store"];
			var payloadData = (string)receiptJData["Payload"];
			var secondPayload = Newtonsoft.Json.Linq.JObject.Parse(payloadData);
			var jsonData = (string)secondPayload["json"];
			var signatureData = (string)secondPayload["signature"];
			var receiptObj = new Newtonsoft.Json.Linq.JObject();
			receiptObj["SKPaymentTransactionReceiptSignedData"] = jsonData;
			receiptObj["SKPaymentTransactionReceiptSignature"] = signatureData;
			var stringData = System.Text.Encoding.UTF8.GetBytes(receiptObj.ToString());
			var base64Data = Convert.ToBase64String(stringData);
			return base64Data;
		}

		public virtual void RestorePurchases()
		{
			if (!IsInitialized())
			{
				Debug.Log($"{nameof(IAPManager)}: RestorePurchases FAIL. Not initialized.");
				return;
			}

			// IOS-only
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				Debug.Log($"{nameof(IAPManager)}: RestorePurchases started ...");
				IAppleExtensions apple = StoreExtensionProvider.GetExtension<IAppleExtensions>();
				apple.RestoreTransactions((result) =>
				{
					Debug.Log($"{nameof(IAPManager)}: RestorePurchases continuing: {result}. If no further messages, no purchases available to restore.");
				});
			}
			else
			{
				Debug.LogWarning($"{nameof(IAPManager)}: RestorePurchases FAIL. Not supported on this platform. Current = {Application.platform}");
			}
		}


		//---------------------------------------------------------------------------------------
		// IAP - Data Helpers
		//---------------------------------------------------------------------------------------
		public virtual int GetPriceCents(CommerceProduct commerceProduct)
		{
			Product product = GetProduct(commerceProduct);
			if (product != null)
			{
				// For example, 4.99 becomes 499; going through float may drop a cent, so 0.29 can
				// become 28.
				return (int)((float)product.metadata.localizedPrice * 100.0f);
			}

			return 0;
		}

		public virtual string GetPriceString(CommerceProduct commerceProduct)
		{
			Product product = GetProduct(commerceProduct);
			// "na" is shown when neither id is available in the store.
			return product != null ? product.metadata.localizedPriceString : "na";
		}

		public List<CommerceProduct> GetCommerceProductsAvailableInStore()
		{
			return GetAllCommerceProducts().Where(commerceProduct => IsProductAvailableInStore(commerceProduct.name) || IsProductAvailableInStore(commerceProduct.foreignId)).ToList();
		}

		protected CommerceProduct GetCommerceProduct(Product product)
		{
			return GetAllCommerceProducts().FirstOrDefault(commerceProduct => commerceProduct.name == product.definition.id || commerceProduct.foreignId == product.definition.id);
		}

		public CommerceProduct GetCommerceProduct(string id)
		{
			return GetAllCommerceProducts().FirstOrDefault(commerceProduct => commerceProduct.name == id || commerceProduct.foreignId == id);
		}

		protected virtual Product GetProduct(CommerceProduct commerceProduct)
		{
			string id = GetCommerceProductIdAvailableInStore(commerceProduct);
			if (id == null)
			{
				return null;
			}
			return StoreController.products.WithID(id);
		}

		public virtual bool IsProductAvailableInStore(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return false;
			}
			Product product = StoreController.products.WithID(id);
			return product != null && product.availableToPurchase;
		}

		public virtual bool IsCommerceProductAvailableInStore(CommerceProduct commerceProduct)
		{
			return IsProductAvailableInStore(commerceProduct.name) || IsProductAvailableInStore(commerceProduct.foreignId);
		}

		/// <summary>
		/// The name is tried before the foreign id; null means neither can be bought right now.
		/// </summary>
		public virtual string GetCommerceProductIdAvailableInStore(CommerceProduct commerceProduct)
		{
			if (IsProductAvailableInStore(commerceProduct.name))
			{
				return commerceProduct.name;
			}
			if (IsProductAvailableInStore(commerceProduct.foreignId))
			{
				return commerceProduct.foreignId;
			}
			return null;
		}

		/// <summary>
		/// Returns 0 when the product or its wallet amount is missing, so a caller cannot tell that
		/// case apart from a real zero.
		/// </summary>
		public virtual int GetWalletAmountForCommerceProduct(CommerceProduct commerceProduct)
		{
			if (commerceProduct == null)
			{
				Debug.LogError($"{nameof(IAPManager)}: Failed to get wallet amount for commerce product, product is null.");
				return 0;
			}
			if (commerceProduct.walletAmount == null)
			{
				Debug.LogWarning($"{nameof(IAPManager)}: Failed to get wallet amount for commerce product, walletAmount is null.");
				return 0;
			}

			return (int)commerceProduct.walletAmount.amount;
		}


		//---------------------------------------------------------------------------------------
		// Receipt helpers
		//---------------------------------------------------------------------------------------
		private void DebugLogReceipt(IPurchaseReceipt[] validationResult)
		{
			foreach (IPurchaseReceipt p in validationResult)
			{
				Debug.Log(p.productID);
				Debug.Log(p.purchaseDate);
				Debug.Log(p.transactionID);

				GooglePlayReceipt google = p as GooglePlayReceipt;
				if (null != google)
				{
					Debug.Log(google.purchaseState);
				}

				AppleInAppPurchaseReceipt apple = p as AppleInAppPurchaseReceipt;
				if (null != apple)
				{
					Debug.Log(apple.originalTransactionIdentifier);
					Debug.Log(apple.cancellationDate);
					Debug.Log(apple.quantity);
				}
			}
		}
	}
}
