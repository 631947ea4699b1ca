using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Client.Framework.Purchases
{
	/// <summary>
	/// The store wrapper over Unity IAP: initializes the store with the game's products, buys one at a
	/// time and restores. Callbacks get the product key, or the store's failure reason by name.
	/// </summary>
	public class Purchaser : MonoBehaviour, IStoreListener
	{
		private IStoreController controller;
		private IExtensionProvider extensions;

		private Action onInitialized;
		private Action<string> onInitializeFailed;
		private Action<string> onBuyFailed;

		/// <summary>
		/// The store's products, non-consumables first, filled once the store is initialized.
		/// </summary>
		public List<ProductData> productDataList = new List<ProductData>();

		/// <summary>
		/// Called with the key of each product the store delivers, bought or restored.
		/// </summary>
		public Action<string> onBuySuccess = (key) => { };

		public bool IsInitialized()
		{
			return controller != null && extensions != null;
		}

		public void Initialize(List<string> nonConsumableItems, List<string> consumableItems, Action onSuccess, Action<string> onFailed)
		{
			if (IsInitialized())
			{
				onSuccess();
				return;
			}

			onInitialized = onSuccess;
			onInitializeFailed = onFailed;

			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (var key in nonConsumableItems)
			{
				builder.AddProduct(key, ProductType.NonConsumable);
			}
			foreach (var key in consumableItems)
			{
				builder.AddProduct(key, ProductType.Consumable);
			}
			UnityPurchasing.Initialize(this, builder);
		}

		/// <summary>
		/// Starts buying the product of that key. False when the store is not ready or does not sell
		/// it; then neither callback will run.
		/// </summary>
		public bool BuyProductID(string key, Action<string> onSuccess, Action<string> onFailed)
		{
			if (!IsInitialized())
			{
				Debug.Log("BuyProductID FAIL. Not initialized.");
				return false;
			}

			var product = controller.products.WithID(key);
			if (product == null || !product.availableToPurchase)
			{
				Debug.Log("BuyProductID FAIL. Not purchasing product: " + key);
				return false;
			}

			onBuySuccess = onSuccess;
			onBuyFailed = onFailed;
			controller.InitiatePurchase(product);
			return true;
		}

		/// <summary>
		/// Asks the store to deliver again what was bought before; each delivery goes to onBuySuccess.
		/// </summary>
		public void RestorePurchases(Action<bool> onCompleted)
		{
			if (!IsInitialized())
			{
				onCompleted(false);
				return;
			}
			extensions.GetExtension<IAppleExtensions>().RestoreTransactions(onCompleted);
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			this.controller = controller;
			this.extensions = extensions;

			productDataList = controller.products.all
				.OrderBy(product => product.definition.type == ProductType.NonConsumable ? 0 : 1)
				.Select(product => new ProductData(product.definition.id, IsOwned(product), product.metadata.localizedPriceString))
				.ToList();

			onInitialized();
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			onInitializeFailed(error.ToString());
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			var product = e.purchasedProduct;
			var data = productDataList.Find(item => item.key == product.definition.id);
			if (data != null)
			{
				data.has = IsOwned(product);
			}

			onBuySuccess(product.definition.id);
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			if (onBuyFailed != null)
			{
				onBuyFailed(reason.ToString());
			}
		}

		private static bool IsOwned(Product product)
		{
			return product.definition.type == ProductType.NonConsumable && product.hasReceipt;
		}
	}
}
