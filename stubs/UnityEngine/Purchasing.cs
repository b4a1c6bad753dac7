// Stand-in for Unity IAP (UnityEngine.Purchasing), the store billing: a headless store that is never paid.
// UnityPurchasing.Initialize answers the listener's OnInitialized on the next frame, with a controller whose
// products are the ProductDefinitions added (all available) and extensions whose IAppleExtensions works.
// Every InitiatePurchase is answered OnPurchaseFailed(product, PaymentDeclined) on the next frame. No store
// configuration exists (ConfigurationBuilder.Configure answers null): Application.platform is neither Android
// nor iPhone, so nothing asks for one.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
    }

    public enum FakeStoreUIMode
    {
        StandardUser,
    }

    public enum AppStore
    {
        NotSpecified,
        GooglePlay,
        AppleAppStore,
    }

    public enum InitializationFailureReason
    {
        AppNotKnown,
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        DuplicateTransaction,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
    }

    public class ProductDefinition
    {
        /// <summary>
        /// The type argument is dropped, unlike Unity IAP, whose ProductDefinition keeps it in its
        /// type property.
        /// </summary>
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
        }

        public string id { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }

        public bool availableToPurchase
        {
            get { return true; }
        }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product[] all { get; }
    }

    // Never made: the headless store is never paid (ProcessPurchase is not called).
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IAppleConfiguration
    {
        void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        public AppStore appStore
        {
            get { return AppStore.NotSpecified; }
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The module argument is ignored, whereas in Unity IAP the builder takes its stores from
        /// it.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        // T = IGooglePlayConfiguration or IAppleConfiguration: none exists headless.
        public T Configure<T>()
        {
            return default(T);
        }

        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
        {
            m_products.AddRange(products);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (var d in builder.m_products)
                products.Add(new Product(d));
            var controller = new StoreController(listener, new ProductCollection(products.ToArray()));
            PlayerLoop.Later(() => listener.OnInitialized(controller, new ExtensionProvider()));
        }

        sealed class StoreController : IStoreController
        {
            readonly IStoreListener m_listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                m_listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("UnityPurchasing: purchase of " + product.definition.id + " declined (headless store, never paid)");
                PlayerLoop.Later(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }
        }

        sealed class ExtensionProvider : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>()
            {
                return this is T t ? t : default(T);
            }

            /// <summary>
            /// Empty body: the callback is never stored or called, whereas Unity IAP calls it when
            /// an Apple purchase is deferred, as with Ask to Buy.
            /// </summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback)
            {
            }
        }
    }
}
