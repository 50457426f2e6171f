// Stand-in for the in-app billing package (UnityEngine.Purchasing). No store is behind it:
// Initialize answers at once with one product per id added to the builder, priced from the
// catalogue below (price 0 and no currency where it holds none). It answers unpaid: every purchase
// ends in OnPurchaseFailed, unless a test's own call sets storePays; nothing in the game sets it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {

	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseFailureReason { PaymentDeclined }

	public interface IStoreListener {
		void OnInitialized (IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed (InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args);
		void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase (Product product);
	}

	public interface IExtensionProvider {
		T GetExtension<T> ();
	}

	public interface IAppleExtensions {
		void RestoreTransactions (Action<bool> callback);
	}

	public class ProductDefinition {
		public string id;
		public string storeSpecificId;
		public ProductType type;

		public ProductDefinition (string id, ProductType type) {
			this.id = id;
			storeSpecificId = id;
			this.type = type;
		}
	}

	public class ProductMetadata {
		public decimal localizedPrice;
		public string isoCurrencyCode;

		public ProductMetadata (decimal localizedPrice, string isoCurrencyCode) {
			this.localizedPrice = localizedPrice;
			this.isoCurrencyCode = isoCurrencyCode;
		}
	}

	public class Product {
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase = true;

		public Product (ProductDefinition definition, ProductMetadata metadata) {
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection {
		List<Product> all;

		internal ProductCollection (List<Product> all) {
			this.all = all;
		}

		// null for an id that was not added.
		public Product WithID (string id) {
			return all.Find (product => product.definition.id == id);
		}
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct;

		public PurchaseEventArgs (Product purchasedProduct) {
			this.purchasedProduct = purchasedProduct;
		}
	}

	public class StandardPurchasingModule {
		public static StandardPurchasingModule Instance () {
			return new StandardPurchasingModule ();
		}
	}

	public class ConfigurationBuilder {
		internal List<ProductDefinition> definitions = new List<ProductDefinition> ();

		public static ConfigurationBuilder Instance (StandardPurchasingModule module) {
			return new ConfigurationBuilder ();
		}

		public ConfigurationBuilder AddProduct (string id, ProductType type) {
			definitions.Add (new ProductDefinition (id, type));
			return this;
		}
	}

	public static class UnityPurchasing {
		// Prices and currency by product id; empty unless a test sets them.
		public static Dictionary<string, ProductMetadata> catalogue = new Dictionary<string, ProductMetadata> ();
		// false: every purchase is declined. Only a test's own call may set it.
		public static bool storePays;

		public static void Initialize (IStoreListener listener, ConfigurationBuilder builder) {
			List<Product> products = new List<Product> ();
			foreach (ProductDefinition definition in builder.definitions) {
				ProductMetadata metadata;
				if (!catalogue.TryGetValue (definition.id, out metadata)) {
					metadata = new ProductMetadata (0, string.Empty);
				}
				products.Add (new Product (definition, metadata));
			}
			Store store = new Store (listener, new ProductCollection (products));
			listener.OnInitialized (store, store);
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions {
		IStoreListener listener;
		public ProductCollection products { get; private set; }

		public Store (IStoreListener listener, ProductCollection products) {
			this.listener = listener;
			this.products = products;
		}

		public void InitiatePurchase (Product product) {
			if (UnityPurchasing.storePays) {
				listener.ProcessPurchase (new PurchaseEventArgs (product));
			} else {
				listener.OnPurchaseFailed (product, PurchaseFailureReason.PaymentDeclined);
			}
		}

		public T GetExtension<T> () {
			return (T)(object)this;
		}

		// Nothing was paid for before, so there is nothing to hand back.
		public void RestoreTransactions (Action<bool> callback) {
			callback (true);
		}
	}
}
