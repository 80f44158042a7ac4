// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the products it was given and answers unpaid; only a test may make it pay.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }

	public enum PurchaseProcessingResult { Complete }

	public enum PurchaseFailureReason { ExistingPurchasePending, ProductUnavailable, PaymentDeclined }

	public enum InitializationFailureReason { NoProductsAvailable }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider
	{
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }

		public ProductDefinition(string id)
		{
			this.id = id;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public bool availableToPurchase { get { return true; } }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
		}
	}

	public class ProductCollection
	{
		readonly List<Product> list;

		internal ProductCollection(IEnumerable<Product> products)
		{
			list = products.ToList();
		}

		public Product[] all { get { return list.ToArray(); } }

		public Product WithID(string id)
		{
			return list.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public class ConfigurationBuilder
	{
		readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(IPurchasingModule first)
		{
			return new ConfigurationBuilder();
		}

		public HashSet<ProductDefinition> products { get { return new HashSet<ProductDefinition>(definitions); } }

		// Every product sells the same way here, so its type is not kept.
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.RemoveAll(d => d.id == id);
			definitions.Add(new ProductDefinition(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// Succeeds on a later frame with the products it was given (fails with NoProductsAvailable when given none).
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StandInStore.Controller(listener, builder.products.Select(d => new Product(d)));
			PlayerLoop.Later(() =>
			{
				if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(store, store);
			});
		}
	}

	// The billing stand-in's own switch: a purchase fails with PaymentDeclined unless a test has set payNextPurchase,
	// which lets the next purchase pay and then clears itself. Nothing in the game or the Host sets it.
	public static class StandInStore
	{
		public static bool payNextPurchase;

		internal class Controller : IStoreController, IExtensionProvider
		{
			readonly IStoreListener listener;
			Product inFlight;

			public ProductCollection products { get; private set; }

			public Controller(IStoreListener listener, IEnumerable<Product> products)
			{
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			public void InitiatePurchase(Product product)
			{
				if (product == null || products.WithID(product.definition.id) != product)
				{
					PlayerLoop.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
					return;
				}
				if (inFlight != null)
				{
					PlayerLoop.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
					return;
				}
				bool pays = payNextPurchase;
				payNextPurchase = false;
				inFlight = product;
				Debug.Log("Billing stand-in: purchase of " + product.definition.id + (pays ? " paid" : " declined (no payment here)"));
				PlayerLoop.Later(() =>
				{
					inFlight = null;
					if (!pays)
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
						return;
					}
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				});
			}
		}
	}
}
