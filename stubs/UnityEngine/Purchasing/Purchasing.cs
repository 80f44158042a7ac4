// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the products it was given and answers unpaid; only a test may make it pay.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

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
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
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
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
	}

	public class ProductMetadata
	{
		public string localizedPriceString = "";
		public string localizedTitle = "";
		public string localizedDescription = "";
		public string isoCurrencyCode = "USD";
		public decimal localizedPrice;
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get { return true; } }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata { localizedTitle = definition.id };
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
		public HashSet<Product> set { get { return new HashSet<Product>(list); } }

		public Product WithID(string id)
		{
			return list.FirstOrDefault(p => p.definition.id == id);
		}

		public Product WithStoreSpecificID(string id)
		{
			return list.FirstOrDefault(p => p.definition.storeSpecificId == id);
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

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public HashSet<ProductDefinition> products { get { return new HashSet<ProductDefinition>(definitions); } }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.RemoveAll(d => d.id == id);
			definitions.Add(new ProductDefinition(id, type));
			return this;
		}

		public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
		{
			foreach (ProductDefinition d in products) AddProduct(d.id, d.type);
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
			readonly List<Product> pending = new List<Product>();
			Product inFlight;

			public ProductCollection products { get; private set; }

			public Controller(IStoreListener listener, IEnumerable<Product> products)
			{
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			public void InitiatePurchase(string productId)
			{
				Product product = products.WithID(productId);
				if (product == null)
				{
					Debug.Log("Billing stand-in: no product " + productId);
					PlayerLoop.Later(() => listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable));
					return;
				}
				InitiatePurchase(product);
			}

			public void InitiatePurchase(Product product)
			{
				if (product == null || products.WithID(product.definition.id) != product)
				{
					PlayerLoop.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
					return;
				}
				if (inFlight != null || pending.Contains(product))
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
					product.transactionID = "standin-" + Guid.NewGuid().ToString("N");
					product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
					if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) pending.Add(product);
				});
			}

			public void ConfirmPendingPurchase(Product product)
			{
				pending.Remove(product);
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return default(T);
			}
		}
	}
}
