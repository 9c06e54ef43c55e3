// Stand-in for Unity IAP (UnityEngine.Purchasing): a local store that knows the configured products; it answers UNPAID (purchases fail with PaymentDeclined, restores fail) unless a test sets StandInStore.Pays.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, PaymentDeclined }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
        public ProductMetadata(decimal price)
        {
            localizedPrice = price;
            localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
    }

    public class ProductCollection
    {
        readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();
        internal void Add(Product p) { byId[p.definition.id] = p; }
        public Product WithID(string id) { Product p; return id != null && byId.TryGetValue(id, out p) ? p : null; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        public PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener);
            foreach (var d in builder.products) store.products.Add(new Product(d, new ProductMetadata(StandInStore.Price)));
            StandInStore.Later(() => listener.OnInitialized(store, store));
        }
    }

    // The store's answers. Only a test's own call may set Pays; then purchases succeed and a restore replays the
    // non-consumables bought while it paid.
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static bool Pays;
        internal const decimal Price = 0.99m;
        static readonly HashSet<string> owned = new HashSet<string>();

        readonly IStoreListener listener;
        readonly ProductCollection collection = new ProductCollection();
        bool pending;

        internal StandInStore(IStoreListener listener) { this.listener = listener; }
        public ProductCollection products { get { return collection; } }

        public static void Reset() { Pays = false; owned.Clear(); }

        public void InitiatePurchase(Product product)
        {
            if (pending) { Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending)); return; }
            if (product == null || collection.WithID(product.definition.id) == null)
            {
                Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            pending = true;
            Later(() =>
            {
                pending = false;
                if (!Pays) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                if (product.definition.type != ProductType.Consumable) owned.Add(product.definition.id);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

        public void RestoreTransactions(Action<bool> callback)
        {
            Later(() =>
            {
                if (!Pays) { if (callback != null) callback(false); return; }
                foreach (var id in new List<string>(owned))
                {
                    Product p = collection.WithID(id);
                    if (p != null) listener.ProcessPurchase(new PurchaseEventArgs(p));
                }
                if (callback != null) callback(true);
            });
        }

        internal static void Later(Action a) { StandInStoreRunner.Queue(a); }
    }

    class StandInStoreRunner : MonoBehaviour
    {
        static StandInStoreRunner runner;
        readonly Queue<KeyValuePair<int, Action>> pending = new Queue<KeyValuePair<int, Action>>();

        public static void Queue(Action a)
        {
            if (runner == null)
            {
                var go = new GameObject("StandInStoreRunner");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<StandInStoreRunner>();
            }
            runner.pending.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, a));
        }

        void Update()
        {
            while (pending.Count > 0 && pending.Peek().Key < Time.frameCount) pending.Dequeue().Value();
        }
    }
}
