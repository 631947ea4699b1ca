// Stand-in for Unity IAP (UnityEngine.Purchasing): the store initializes at once with the
// products asked for; every purchase answers PaymentDeclined (unpaid) unless the host (a test) has called
// Headless.HostStore.Pay for that product first; restoring reports success and restores nothing. No price is
// known here, so localized prices are empty. Only the members the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Headless;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, Unknown
	}

	public enum PurchaseProcessingResult { Complete }

	public interface IPurchasingModule { }

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			m_Products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
		public string id { get; }
		public ProductType type { get; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; } = "";
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase { get { return true; } }
		/// <summary>True once a paid purchase of it has gone through this store.</summary>
		public bool hasReceipt { get; internal set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(IEnumerable<Product> products) { all = products.ToArray(); }
		public Product[] all { get; }
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.m_Products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var store = new Store(listener, builder.m_Products);
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener m_Listener;

			public Store(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
			{
				m_Listener = listener;
				products = new ProductCollection(definitions.Select(d => new Product(d)));
			}

			public ProductCollection products { get; }

			public void InitiatePurchase(Product product)
			{
				if (!HostStore.TakePayment(product.definition.id))
				{
					m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				if (product.definition.type == ProductType.NonConsumable) product.hasReceipt = true;
				m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public T GetExtension<T>() where T : IStoreExtension { return this is T extension ? extension : default; }

			public void RestoreTransactions(Action<bool> callback) { callback(true); }
		}
	}
}

namespace Headless
{
	/// <summary>The host's hand on the billing stand-in: which purchases get paid.</summary>
	public static class HostStore
	{
		static readonly List<string> s_Paid = new List<string>();

		static HostStore() { Engine.Resetting += () => s_Paid.Clear(); }

		/// <summary>The next purchase of <paramref name="productId"/> is paid; any other purchase still answers unpaid.</summary>
		public static void Pay(string productId) { s_Paid.Add(productId); }

		/// <summary>True, once for each Pay, when the host has paid for the product; a store takes the payment through this.</summary>
		public static bool TakePayment(string productId) { return s_Paid.Remove(productId); }
	}
}
