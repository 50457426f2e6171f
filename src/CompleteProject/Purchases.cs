/*
 * Connects the game's shop to Unity IAP by registering fourteen store products, caching their
 * localized prices in ShopManager, starting purchases and granting rewards once the store confirms
 * them. Start calls InitializePurchasing, which hands a product configuration to
 * UnityPurchasing.Initialize; the store then calls back OnInitialized, which keeps the controller
 * in static fields and fills in prices through GetPrices. UI buttons call the Purchase methods,
 * which pass a short shop id to PurchaseGlobal; it maps that id to a store product id and calls
 * BuyProductID, which asks the controller to start the purchase. The store later calls
 * ProcessPurchase, which records ownership in PlayerPrefs, credits currency through ShopManager
 * and refreshes open menus. BuyProductID and RestorePurchases log and do nothing until
 * OnInitialized has run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace CompleteProject
{
    /// <summary>
    /// Serves as both a scene component and the IStoreListener that Unity IAP calls back. The
    /// controller fields are static, so every instance and later scene shares the same initialized
    /// store.
    /// </summary>
    public class Purchases : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Store product ids for the three weapon-slot unlocks; each must match an id registered in
        /// InitializePurchasing and checked in ProcessPurchase. Being public static and
        /// non-readonly, they can be changed at runtime, which would break those matches.
        /// </summary>
        public static string weaponSlot2purchaseString = "siloweapontwo";
        public static string weaponSlot3purchaseString = "siloweaponthree";
        public static string weaponSlot4purchaseString = "siloweaponfour";
        /// <summary>
        /// Product ids for the three item-slot unlocks, which are registered as non-consumable like
        /// the weapon slots.
        /// </summary>
        public static string itemSlot2purchaseString = "siloitemtwo";
        public static string itemSlot3purchaseString = "siloitemthree";
        public static string itemSlot4purchaseString = "siloitemfour";
        /// <summary>
        /// Product ids for the consumable diamond packs. ProcessPurchase credits 25, 125 and 500
        /// diamonds for packs one, two and three.
        /// </summary>
        public static string diamondPack1purchaseString = "silodiamondone";
        public static string diamondPack2purchaseString = "silodiamondtwo";
        public static string diamondPack3purchaseString = "silodiamondthree";
        /// <summary>
        /// Product ids for the consumable coin packs. ProcessPurchase credits 500, 1250 and 5000
        /// coins for packs one, two and three.
        /// </summary>
        public static string coinPack1purchaseString = "silocoinsone";
        public static string coinPack2purchaseString = "silocoinstwo";
        public static string coinPack3purchaseString = "silocoinsthree";
        /// <summary>
        /// Product ids for the two permanent boosts. Buying either one also sets the
        /// HandleIapBoostIcons refresh in motion.
        /// </summary>
        public static string doubleXpPurchaseString = "silodoublexp";
        public static string doubleCoinsPurchaseString = "silodoublecoins";

        /// <summary>
        /// Copies each product's localized store price into the matching ShopManager field and
        /// records the player's currency code. It reads m_StoreController, so it must run only
        /// after OnInitialized has set it, and OnInitialized is the only caller shown. A price is
        /// fetched only while its field is below 0.1, which treats 0 as not yet loaded and keeps
        /// any price already cached.
        /// </summary>
        public void GetPrices()
        {
            if (ShopManager.iapPriceWeapon2 < 0.1f)
            {
                // localizedPrice is a decimal and is cast to float here. For example, a listed
                // price of 1.99 is stored as roughly 1.99f, and from then on it passes the 0.1
                // check and is left alone.
                ShopManager.iapPriceWeapon2 = (float)m_StoreController.products.WithID(weaponSlot2purchaseString).metadata.localizedPrice; 
            }
            if (ShopManager.iapPriceWeapon3 < 0.1f)
            {
                ShopManager.iapPriceWeapon3 = (float)m_StoreController.products.WithID(weaponSlot3purchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceWeapon4 < 0.1f)
            {
                ShopManager.iapPriceWeapon4 = (float)m_StoreController.products.WithID(weaponSlot4purchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceItem2 < 0.1f)
            {
                ShopManager.iapPriceItem2 = (float)m_StoreController.products.WithID(itemSlot2purchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceItem3 < 0.1f)
            {
                ShopManager.iapPriceItem3 = (float)m_StoreController.products.WithID(itemSlot3purchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceItem4 < 0.1f)
            {
                ShopManager.iapPriceItem4 = (float)m_StoreController.products.WithID(itemSlot4purchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceDoubleXp < 0.1f)
            {
                ShopManager.iapPriceDoubleXp = (float)m_StoreController.products.WithID(doubleXpPurchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceDoubleCoins < 0.1f)
            {
                ShopManager.iapPriceDoubleCoins = (float)m_StoreController.products.WithID(doubleCoinsPurchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceDiamondPack1 < 0.1f)
            {
                ShopManager.iapPriceDiamondPack1 = (float)m_StoreController.products.WithID(diamondPack1purchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceDiamondPack2 < 0.1f)
            {
                ShopManager.iapPriceDiamondPack2 = (float)m_StoreController.products.WithID(diamondPack2purchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceDiamondPack3 < 0.1f)
            {
                ShopManager.iapPriceDiamondPack3 = (float)m_StoreController.products.WithID(diamondPack3purchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceCoinPack1 < 0.1f)
            {
                ShopManager.iapPriceCoinPack1 = (float)m_StoreController.products.WithID(coinPack1purchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceCoinPack2 < 0.1f)
            {
                ShopManager.iapPriceCoinPack2 = (float)m_StoreController.products.WithID(coinPack2purchaseString).metadata.localizedPrice;
            }
            if (ShopManager.iapPriceCoinPack3 < 0.1f)
            {
                ShopManager.iapPriceCoinPack3 = (float)m_StoreController.products.WithID(coinPack3purchaseString).metadata.localizedPrice;
            }
            // The currency code is read from the third diamond pack alone and is applied to every
            // price. It is assigned on each call, even when all the prices were already cached.
            ShopManager.currencyOfPlayer = m_StoreController.products.WithID(diamondPack3purchaseString).metadata.isoCurrencyCode;
        }

        /// <summary>
        /// Because m_StoreController is static, a second instance of this component, such as one in
        /// a reloaded scene, skips initialization once the store is already up.
        /// </summary>
        private void Start()
        {
            if (m_StoreController == null)
            {
                // If this runs again before the first initialization has finished, the controller
                // is still null. In that case InitializePurchasing starts a second Initialize
                // call, because IsInitialized also checks only the static fields.
                InitializePurchasing();
            }
        }

        /// <summary>
        /// Each of these one-line button handlers passes a short shop id to PurchaseGlobal. The ids
        /// must match PurchaseGlobal's case labels exactly, or nothing is bought and nothing is
        /// logged.
        /// </summary>
        public void Purchase50diamonds()
        {
            // "Diamonds50" maps to diamondPack1purchaseString, which ProcessPurchase credits as 25
            // diamonds, so the label does not set the amount that is granted.
            PurchaseGlobal("Diamonds50");
        }

        public void Purchase250diamonds()
        {
            PurchaseGlobal("Diamonds250");
        }

        public void Purchase1000diamonds()
        {
            PurchaseGlobal("Diamonds1000");
        }

        /// <summary>
        /// The coin pack handlers map Coins1, Coins2 and Coins3 to the three coin product ids.
        /// </summary>
        public void PurchaseCoinPack1()
        {
            PurchaseGlobal("Coins1");
        }

        public void PurchaseCoinPack2()
        {
            PurchaseGlobal("Coins2");
        }

        public void PurchaseCoinPack3()
        {
            PurchaseGlobal("Coins3");
        }

        /// <summary>
        /// Buys the lowest weapon slot the player does not yet have, working upward from slot 2.
        /// For example, if slot 2 is owned but slot 3 is not, it buys Weapon3. When slots 2, 3 and
        /// 4 are all accessible, the empty branch makes this a no-op with no log.
        /// </summary>
        public void PurchaseWeaponSlot()
        {
            if (WeaponManager.instance.HasAccessToWeaponSlot(2))
            {
                if (WeaponManager.instance.HasAccessToWeaponSlot(3))
                {
                    if (WeaponManager.instance.HasAccessToWeaponSlot(4))
                    {
                    }
                    else
                    {
                        PurchaseWeaponSlot4();
                    }
                }
                else
                {
                    PurchaseWeaponSlot3();
                }
            }
            else
            {
                PurchaseWeaponSlot2();
            }
        }

        /// <summary>
        /// These three handlers buy a specific weapon slot directly and skip the ownership check
        /// that PurchaseWeaponSlot performs. The store itself then decides whether a non-consumable
        /// that is already owned can be bought again.
        /// </summary>
        public void PurchaseWeaponSlot2()
        {
            PurchaseGlobal("Weapon2");
        }

        public void PurchaseWeaponSlot3()
        {
            PurchaseGlobal("Weapon3");
        }

        public void PurchaseWeaponSlot4()
        {
            PurchaseGlobal("Weapon4");
        }

        /// <summary>
        /// Does the same as PurchaseWeaponSlot, but uses ItemManager's slot access. It buys the
        /// first missing slot among 2, 3 and 4 and does nothing when all three are available.
        /// </summary>
        public void PurchaseItemSlot()
        {
            if (ItemManager.instance.HasAccessToItemSlot(2))
            {
                if (ItemManager.instance.HasAccessToItemSlot(3))
                {
                    if (ItemManager.instance.HasAccessToItemSlot(4))
                    {
                    }
                    else
                    {
                        PurchaseItemSlot4();
                    }
                }
                else
                {
                    PurchaseItemSlot3();
                }
            }
            else
            {
                PurchaseItemSlot2();
            }
        }

        /// <summary>
        /// These handlers buy a specific item slot directly, without checking which slots are
        /// already accessible.
        /// </summary>
        public void PurchaseItemSlot2()
        {
            PurchaseGlobal("Item2");
        }

        public void PurchaseItemSlot3()
        {
            PurchaseGlobal("Item3");
        }

        public void PurchaseItemSlot4()
        {
            PurchaseGlobal("Item4");
        }

        /// <summary>
        /// Starts the purchase of a permanent boost. Granting it and refreshing the icons happen
        /// only later, in ProcessPurchase.
        /// </summary>
        public void PurchaseDoubleCoins()
        {
            PurchaseGlobal("DoubleCoins");
        }

        public void PurchaseDoubleXp()
        {
            PurchaseGlobal("DoubleXp");
        }

        /// <summary>
        /// Translates a short shop id into a store product id and starts the purchase. There is no
        /// default case, so an unrecognized id, including the ad-backed ids handled in
        /// PurchaseFromPurchaseScreen, is silently ignored.
        /// </summary>
        public void PurchaseGlobal(string id)
        {
            switch (id)
            {
                case "Weapon2":
                    BuyProductID(weaponSlot2purchaseString);
                    break;

                case "Weapon3":
                    BuyProductID(weaponSlot3purchaseString);
                    break;

                case "Weapon4":
                    BuyProductID(weaponSlot4purchaseString);
                    break;

                case "Item2":
                    BuyProductID(itemSlot2purchaseString);
                    break;

                case "Item3":
                    BuyProductID(itemSlot3purchaseString);
                    break;

                case "Item4":
                    BuyProductID(itemSlot4purchaseString);
                    break;

                case "DoubleXp":
                    BuyProductID(doubleXpPurchaseString);
                    break;

                case "DoubleCoins":
                    BuyProductID(doubleCoinsPurchaseString);
                    break;

                case "Diamonds50":
                    BuyProductID(diamondPack1purchaseString);
                    break;

                case "Diamonds250":
                    BuyProductID(diamondPack2purchaseString);
                    break;

                case "Diamonds1000":
                    BuyProductID(diamondPack3purchaseString);
                    break;

                case "Coins1":
                    BuyProductID(coinPack1purchaseString);
                    break;

                case "Coins2":
                    BuyProductID(coinPack2purchaseString);
                    break;

                case "Coins3":
                    BuyProductID(coinPack3purchaseString);
                    break;
            }
        }

        /// <summary>
        /// Dispatches whatever GameManager currently has selected on the purchase screen.
        /// Diamonds10, Coins0 and any id containing "Key" are routed to ads or to ShopManager, and
        /// every other id goes to PurchaseGlobal. The selection must be non-null, because Contains
        /// is called on it in the first condition.
        /// </summary>
        public void PurchaseFromPurchaseScreen()
        {
            Debug.Log(GameManager.currentItemSelectedForPurchaseScreen);
            // This condition is the exact negation of the three cases in the else branch, so the
            // else branch always matches one of them.
            if (GameManager.currentItemSelectedForPurchaseScreen != "Diamonds10" && !GameManager.currentItemSelectedForPurchaseScreen.Contains("Key") && GameManager.currentItemSelectedForPurchaseScreen != "Coins0")
            {
                PurchaseGlobal(GameManager.currentItemSelectedForPurchaseScreen);
            }
            else
            {
                if (GameManager.currentItemSelectedForPurchaseScreen == "Diamonds10")
                {
                    GameManager.instance.ShowAdForDiamonds();
                }
                else if (GameManager.currentItemSelectedForPurchaseScreen.Contains("Key"))
                {
                    int tempInt = 0;
                    // Reads the fourth character of the selection (index 3) as the key count, so
                    // the id must be at least four characters long. For example, "Key3" gives 3
                    // and calls PurchaseKey(3), while "Key1" shows an ad instead. If that
                    // character is not a digit, TryParse leaves tempInt at 0 and PurchaseKey(0) is
                    // called.
                    int.TryParse(GameManager.currentItemSelectedForPurchaseScreen[3].ToString(), out tempInt);
                    if (tempInt == 1)
                    {
                        GameManager.instance.ShowAdForKey();
                    }
                    else
                    {
                        ShopManager.instance.PurchaseKey(tempInt);
                    }
                }
                else if (GameManager.currentItemSelectedForPurchaseScreen == "Coins0")
                {
                    GameManager.instance.ShowAdForCoins();
                }
            }
        }

        /// <summary>
        /// Builds the product catalogue and starts asynchronous initialization. The outcome arrives
        /// later through OnInitialized or OnInitializeFailed, so callers cannot buy right after
        /// this returns. If the store is already initialized, it returns immediately.
        /// </summary>
        public void InitializePurchasing() 
        {
            if (IsInitialized())
            {
                return;
            }
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // The six slot unlocks and two boosts are non-consumable, so the store keeps them
            // owned and can restore them. The six currency packs are consumable and can be bought
            // repeatedly. Each id added here needs a matching branch in ProcessPurchase, or its
            // purchase is logged as unrecognized but still completed.
            builder.AddProduct(weaponSlot2purchaseString, ProductType.NonConsumable);
            builder.AddProduct(weaponSlot3purchaseString, ProductType.NonConsumable);
            builder.AddProduct(weaponSlot4purchaseString, ProductType.NonConsumable);
            builder.AddProduct(itemSlot2purchaseString, ProductType.NonConsumable);
            builder.AddProduct(itemSlot3purchaseString, ProductType.NonConsumable);
            builder.AddProduct(itemSlot4purchaseString, ProductType.NonConsumable);
            builder.AddProduct(doubleCoinsPurchaseString, ProductType.NonConsumable);
            builder.AddProduct(doubleXpPurchaseString, ProductType.NonConsumable);
            builder.AddProduct(diamondPack1purchaseString, ProductType.Consumable);
            builder.AddProduct(diamondPack2purchaseString, ProductType.Consumable);
            builder.AddProduct(diamondPack3purchaseString, ProductType.Consumable);
            builder.AddProduct(coinPack1purchaseString, ProductType.Consumable);
            builder.AddProduct(coinPack2purchaseString, ProductType.Consumable);
            builder.AddProduct(coinPack3purchaseString, ProductType.Consumable);
            // Passes this instance as the listener, so the callbacks below run on whichever
            // instance started the initialization.
            UnityPurchasing.Initialize(this, builder);
        }

        private bool IsInitialized()
        {
            // Requires both references, which OnInitialized assigns together. Before the first
            // successful callback, both are null.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        private void BuyProductID(string productId)
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    // InitiatePurchase returns before the purchase finishes. The result comes back
                    // later through ProcessPurchase or OnPurchaseFailed, not to this method's
                    // caller.
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect an asynchronous purchase.
                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }

        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP.
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                // Returning here means the player gets no restore while initialization is pending
                // or has failed, and only a log entry records it.
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            // Otherwise ...
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        /// <summary>
        /// Button entry point for the settings screen. It behaves the same as calling
        /// RestorePurchases directly, including doing nothing except logging when the platform is
        /// not iOS or macOS.
        /// </summary>
        public void ClickRestoreFromSettings()
        {
            RestorePurchases();
        }

        // --------------------------------- INTERNAL -------------------------------

        //  
        // --- IStoreListener
        //

        private static IStoreController m_StoreController;          // The Unity Purchasing system.
        /// <summary>
        /// Both references are static, so they outlive this component and are shared by every
        /// instance. They are set only in OnInitialized and never cleared in the code shown.
        /// </summary>
        private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log("OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;
            // Prices are fetched right after the controller is stored, because GetPrices
            // dereferences m_StoreController.
            GetPrices();
        }


        /// <summary>
        /// On failure the controller stays null, so later purchases only log "Not initialized".
        /// Initialization is not retried unless InitializePurchasing is called again, for example
        /// from Start on a new instance.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }


        /// <summary>
        /// Grants the product the store reports as bought, matching its id ordinally against the
        /// static product ids. Non-consumables are recorded as PlayerPrefs flags, and consumables
        /// credit currency through ShopManager. Every successful grant sets PurchasedSomething and
        /// AdsOn to 0. The method always returns Complete, so the store will not deliver the same
        /// transaction again even if granting failed.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            if (String.Equals(args.purchasedProduct.definition.id, weaponSlot2purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                // The HasKey guard makes the ad switch-off, menu refresh and sound happen only the
                // first time this slot is recorded on the device. A restored or repeated delivery
                // only rewrites the flag.
                if (!PlayerPrefs.HasKey("HasPurchasedWeaponSlot2"))
                {
                    PlayerPrefs.SetInt("HasPurchasedWeaponSlot2", 1);
                    PlayerPrefs.SetInt("AdsOn", 0);
                    // The shop refresh and the purchase-screen handling are independent checks, so
                    // when both screens are active, the sound plays twice.
                    if (GameManager.instance.iapSelectionMenu.activeInHierarchy)
                    {
                        ShopManager.instance.UpdateShopSelection();
                        AudioManager.instance.IapPurchaseSound();
                    }
                    if (GameManager.instance.purchaseScreen.activeInHierarchy)
                    {
                        // The weapon selection menu is refreshed only while it is open under the
                        // purchase screen, and that screen is then closed.
                        if (GameManager.instance.weaponSelectionMenu.activeInHierarchy)
                        {
                            WeaponManager.instance.UpdateWeaponSelection(false);
                        }
                        GameManager.instance.purchaseScreen.SetActive(false);
                        AudioManager.instance.IapPurchaseSound();
                    }
                }
                // Writes the flag again on every path, so it is set even when the guarded block
                // was skipped because the key already existed.
                PlayerPrefs.SetInt("HasPurchasedWeaponSlot2", 1);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, weaponSlot3purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                if (!PlayerPrefs.HasKey("HasPurchasedWeaponSlot3"))
                {
                    PlayerPrefs.SetInt("HasPurchasedWeaponSlot3", 1);
                    PlayerPrefs.SetInt("AdsOn", 0);
                    if (GameManager.instance.iapSelectionMenu.activeInHierarchy)
                    {
                        ShopManager.instance.UpdateShopSelection();
                        AudioManager.instance.IapPurchaseSound();
                    }
                    if (GameManager.instance.purchaseScreen.activeInHierarchy)
                    {
                        if (GameManager.instance.weaponSelectionMenu.activeInHierarchy)
                        {
                            WeaponManager.instance.UpdateWeaponSelection(false);
                        }
                        GameManager.instance.purchaseScreen.SetActive(false);
                        AudioManager.instance.IapPurchaseSound();
                    }
                }
                PlayerPrefs.SetInt("HasPurchasedWeaponSlot3", 1);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, weaponSlot4purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                if (!PlayerPrefs.HasKey("HasPurchasedWeaponSlot4"))
                {
                    PlayerPrefs.SetInt("HasPurchasedWeaponSlot4", 1);
                    PlayerPrefs.SetInt("AdsOn", 0);
                    if (GameManager.instance.iapSelectionMenu.activeInHierarchy)
                    {
                        ShopManager.instance.UpdateShopSelection();
                        AudioManager.instance.IapPurchaseSound();
                    }
                    if (GameManager.instance.purchaseScreen.activeInHierarchy)
                    {
                        if (GameManager.instance.weaponSelectionMenu.activeInHierarchy)
                        {
                            WeaponManager.instance.UpdateWeaponSelection(false);
                        }
                        GameManager.instance.purchaseScreen.SetActive(false);
                        AudioManager.instance.IapPurchaseSound();
                    }
                }
                PlayerPrefs.SetInt("HasPurchasedWeaponSlot4", 1);
            }


            else if (String.Equals(args.purchasedProduct.definition.id, itemSlot2purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                // The item-slot branches follow the weapon-slot pattern, but they refresh
                // ItemManager's selection when the item selection menu is open.
                if (!PlayerPrefs.HasKey("HasPurchasedItemSlot2"))
                {
                    PlayerPrefs.SetInt("HasPurchasedItemSlot2", 1);
                    PlayerPrefs.SetInt("AdsOn", 0);
                    if (GameManager.instance.iapSelectionMenu.activeInHierarchy)
                    {
                        ShopManager.instance.UpdateShopSelection();
                        AudioManager.instance.IapPurchaseSound();
                    }
                    if (GameManager.instance.purchaseScreen.activeInHierarchy)
                    {
                        if (GameManager.instance.itemSelectionMenu.activeInHierarchy)
                        {
                            ItemManager.instance.UpdateItemSelection();
                        }
                        GameManager.instance.purchaseScreen.SetActive(false);
                        AudioManager.instance.IapPurchaseSound();
                    }
                }
                PlayerPrefs.SetInt("HasPurchasedItemSlot2", 1);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, itemSlot3purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                if (!PlayerPrefs.HasKey("HasPurchasedItemSlot3"))
                {
                    PlayerPrefs.SetInt("HasPurchasedItemSlot3", 1);
                    PlayerPrefs.SetInt("AdsOn", 0);
                    if (GameManager.instance.iapSelectionMenu.activeInHierarchy)
                    {
                        ShopManager.instance.UpdateShopSelection();
                        AudioManager.instance.IapPurchaseSound();
                    }
                    if (GameManager.instance.purchaseScreen.activeInHierarchy)
                    {
                        if (GameManager.instance.itemSelectionMenu.activeInHierarchy)
                        {
                            ItemManager.instance.UpdateItemSelection();
                        }
                        GameManager.instance.purchaseScreen.SetActive(false);
                        AudioManager.instance.IapPurchaseSound();
                    }
                }
                PlayerPrefs.SetInt("HasPurchasedItemSlot3", 1);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, itemSlot4purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                if (!PlayerPrefs.HasKey("HasPurchasedItemSlot4"))
                {
                    PlayerPrefs.SetInt("HasPurchasedItemSlot4", 1);
                    PlayerPrefs.SetInt("AdsOn", 0);
                    // Unlike the other slot branches, the shop-menu refresh for item slot 4 plays
                    // no purchase sound. The sound plays only when the purchase screen is open.
                    if (GameManager.instance.iapSelectionMenu.activeInHierarchy)
                    {
                        ShopManager.instance.UpdateShopSelection();
                    }
                    if (GameManager.instance.purchaseScreen.activeInHierarchy)
                    {
                        if (GameManager.instance.itemSelectionMenu.activeInHierarchy)
                        {
                            ItemManager.instance.UpdateItemSelection();
                        }
                        GameManager.instance.purchaseScreen.SetActive(false);
                        AudioManager.instance.IapPurchaseSound();
                    }
                }
                PlayerPrefs.SetInt("HasPurchasedItemSlot4", 1);
            }


            else if (String.Equals(args.purchasedProduct.definition.id, doubleXpPurchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                // The boost branches close the purchase screen without refreshing any selection
                // menu.
                if (!PlayerPrefs.HasKey("HasPurchasedDoubleXp"))
                {
                    PlayerPrefs.SetInt("HasPurchasedDoubleXp", 1);
                    PlayerPrefs.SetInt("AdsOn", 0);
                    if (GameManager.instance.iapSelectionMenu.activeInHierarchy)
                    {
                        ShopManager.instance.UpdateShopSelection();
                        AudioManager.instance.IapPurchaseSound();
                    }
                    if (GameManager.instance.purchaseScreen.activeInHierarchy)
                    {
                        GameManager.instance.purchaseScreen.SetActive(false);
                        AudioManager.instance.IapPurchaseSound();
                    }
                }
                PlayerPrefs.SetInt("HasPurchasedDoubleXp", 1);
                // HandleIapBoostIcons runs on every delivery of the boost, not only the first, so
                // the icons also update after a restore.
                GameManager.instance.HandleIapBoostIcons();
            }
            else if (String.Equals(args.purchasedProduct.definition.id, doubleCoinsPurchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                if (!PlayerPrefs.HasKey("HasPurchasedDoubleCoins"))
                {
                    PlayerPrefs.SetInt("HasPurchasedDoubleCoins", 1);
                    PlayerPrefs.SetInt("AdsOn", 0);
                    if (GameManager.instance.iapSelectionMenu.activeInHierarchy)
                    {
                        ShopManager.instance.UpdateShopSelection();
                        AudioManager.instance.IapPurchaseSound();
                    }
                    if (GameManager.instance.purchaseScreen.activeInHierarchy)
                    {
                        GameManager.instance.purchaseScreen.SetActive(false);
                        AudioManager.instance.IapPurchaseSound();
                    }
                }
                PlayerPrefs.SetInt("HasPurchasedDoubleCoins", 1);
                GameManager.instance.HandleIapBoostIcons();
            }


            else if (String.Equals(args.purchasedProduct.definition.id, diamondPack1purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                // Consumable branches have no HasKey guard. Each delivery plays the sound and
                // credits currency, so one diamond pack 1 purchase grants 25 diamonds every time
                // it is processed.
                PlayerPrefs.SetInt("AdsOn", 0);
                AudioManager.instance.IapPurchaseSound();
                // The granted diamond amounts are set here (25, 125 and 500), independent of the
                // short ids that PurchaseGlobal uses, such as "Diamonds50".
                ShopManager.instance.HandleDiamondPurchase(25);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, diamondPack2purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                PlayerPrefs.SetInt("AdsOn", 0);
                AudioManager.instance.IapPurchaseSound();
                ShopManager.instance.HandleDiamondPurchase(125);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, diamondPack3purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));                
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                PlayerPrefs.SetInt("AdsOn", 0);
                AudioManager.instance.IapPurchaseSound();
                ShopManager.instance.HandleDiamondPurchase(500);
            }
            

            else if (String.Equals(args.purchasedProduct.definition.id, coinPack1purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                PlayerPrefs.SetInt("AdsOn", 0);
                AudioManager.instance.IapPurchaseSound();
                // The coin amounts are set only here, at 500, 1250 and 5000 for the three packs.
                int tempInt = 500;
                ShopManager.instance.HandleCoinPurchase(tempInt);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, coinPack2purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                PlayerPrefs.SetInt("AdsOn", 0);
                AudioManager.instance.IapPurchaseSound();
                int tempInt = 1250;
                ShopManager.instance.HandleCoinPurchase(tempInt);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, coinPack3purchaseString, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("PurchasedSomething", 1);
                PlayerPrefs.SetInt("AdsOn", 0);
                AudioManager.instance.IapPurchaseSound();
                int tempInt = 5000;
                ShopManager.instance.HandleCoinPurchase(tempInt);
            }
            else
            {
                // Even an unrecognized product falls through to the Complete return, so the store
                // treats it as delivered.
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Logs the store-specific id rather than definition.id, so the failure log may show a
        /// different string from the ids used elsewhere in this class. The player is not notified,
        /// and no state changes.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user to guide their troubleshooting actions.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }
    }
}
