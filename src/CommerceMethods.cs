/*
 * Tracks hint purchases. It fetches the server's product catalogue and offers and caches them in
 * Spitfire.Persistence, keeps the stored hint wallet and the player's hint count in step with the
 * server balance, and submits in-app purchase receipts for verification. A private price table
 * maps store product names to a USD price, so purchase history and new purchases can be added up
 * into the player's gross spend. Init runs once so that purchase responses trigger a balance
 * refresh, and InitOnLogin then loads the balance and the catalogue. The cached catalogue is
 * shared through the CommerceDetails property, which reads persistence again on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DavinciConnector;
using Fenlera;
using UnityEngine;
using UniRx;

public class CommerceMethods
{
    /// <summary>
    /// Price entry for one purchasable pack: several store names, including alternate and sale
    /// variants, share one price, so any of them resolves to the same spend.
    /// </summary>
    class Product
    {
        readonly List<string> _names;
        readonly float _price;

        public Product(List<string> names, float price)
        {
            _names = names;
            _price = price;
        }

        public bool Contains(string name)
        {
            return _names.Contains(name);
        }

        /// <summary>
        /// Multiplies the fixed price by a count, e.g. 3 purchases of the 3.99 pack give 11.97; the
        /// default of 1 covers a single new purchase.
        /// </summary>
        public float GetSpend(int amount = 1)
        {
            return _price * amount;
        }
    }

    const string HintsCurrencyId = "7";
    const string IapCurrencyId = "3";
    const string StampCurrencyId = "9";

    /// <summary>
    /// Used only for spend totals. Prices are fixed here rather than read from the server
    /// catalogue, and a name found in no list adds no spend.
    /// </summary>
    readonly List<Product> _products = new List<Product>
    {
        new Product(new List<string>{"hint_pack_1", "wb_hp_s", "wb_hp_s_sale"}, 0.99f),
        new Product(new List<string>{"hint_pack_2", "wb_hp_m", "wb_hp_m_sale"}, 3.99f),
        new Product(new List<string>{"hint_pack_3", "wb_hp_l", "wb_hp_l_sale"}, 9.99f),
        new Product(new List<string>{"hint_pack_4", "wb_hp_xl", "wb_hp_xl_sale"}, 14.99f)
    };

    /// <summary>
    /// In-memory copy of the catalogue products, filled by RequestProducts or, while still empty,
    /// lazily by HintProducts from the persisted details.
    /// </summary>
    readonly List<CommerceProduct> _hintProducts = new List<CommerceProduct>();

    /* Persistence Keys */

    const string PersistenceCommerceDetails = "commerce_details";
    const string PersistenceCommerceHintWallet = "commerce_hint_wallet";
    const string PersistenceCommerceStampWallet = "commerce_stamp_wallet";

    public void Init()
    {
        // Each RequestPurchase the executor reports to this listener triggers a server balance
        // fetch, so the hint count follows the server after a purchase attempt.
        Spitfire.QueueExecutor.ListenToRequests((type, response) =>
        {
            UpdateAvailableHints();
        },
        typeof(RequestPurchase));
    }

    public void InitOnLogin()
    {
        UpdateAvailableHints();
        RequestProducts();
    }

    public void RequestProducts(Action callback = null)
    {
        // On success the details are persisted before the in-memory list is rebuilt, so
        // HintProducts and the offer checks read the same data; on error both keep their previous
        // contents. The callback runs either way, so callers cannot tell success from failure
        // through it.
        Spitfire.QueueExecutor.QueueRequest<CommerceDetails>(new RequestCommerceDetails(),
            (commerceDetails, error) =>
            {
                if (error == null)
                {
                    Spitfire.Persistence.Put(PersistenceCommerceDetails, commerceDetails);
                    _hintProducts.Clear();
                    foreach(var product in commerceDetails.products)
                    {
                        _hintProducts.Add(product);
                    }
                }

                if (callback != null) callback();
            });
    }

    /// <summary>
    /// Credits the hint wallet locally before the server answers, so the hints show at once; if
    /// verification fails, the same amount is subtracted and saved again. Example: a wallet of 10
    /// and a pack of 25 give 35 now, and back to 10 on error.
    /// </summary>
    public void VerifyHintInAppPurchase(CommerceProduct product, string receipt, string receiptTransactionId, int price, string currency, int level, Action<bool> verificationSuccess)
    {
        var wallet = Spitfire.Persistence.Get<CommerceWallet>(PersistenceCommerceHintWallet, new CommerceWallet());
        wallet.amount += product.walletAmount.amount;
        Spitfire.Persistence.Put(PersistenceCommerceHintWallet, wallet);
        Debug.Log(string.Format("PURCHASE CommerceProduct: productId={0}, applicationId={1}, type={2}, prices[0]=[{3}], name={4}, foreignId={5}, walletAmount=[{6}], config={7}]",
                                  product.productId, product.applicationId, product.type,
                                  product.prices != null && product.prices.Count > 0 ? " currency: " + product.prices[0].currency + " amount: " + product.prices[0].amount : "NULL",
                                  product.name, product.foreignId,
                                  product.walletAmount != null ? " currency: " + product.walletAmount.currency + " amount: " + product.walletAmount.amount : "NULL",
                                  product.config));
        Debug.Log(string.Format("PURCHASE DATA Receipt: {0} purchaseCurrencyCode: {1} purchasePrice: {2} currency: {3} level: {4}", receipt, currency, price, IapCurrencyId, level));

        // The campaign key is looked up when the request is built, so a purchase made while a
        // matching offer is cached is tagged with that campaign, and with null when none matches.
        Spitfire.QueueExecutor.QueueRequest<User>(new RequestPurchase()
        {
            product = product,
            receipt = receipt,
            purchaseCurrency = currency,
            purchasePrice = price,
            currency = IapCurrencyId,
            level = level,
            receiptTransactionId = receiptTransactionId,
            campaignKey = TryGetCampaignKey(product)
        },
        (user, error) =>
        {
            var success = error == null;
            if (!success)
            {
                wallet.amount -= product.walletAmount.amount;
                Spitfire.Persistence.Put(PersistenceCommerceHintWallet, wallet);
            }
            verificationSuccess(success);

        });
    }

    public void UpdateAvailableHints()
    {
        // Sends the locally known hint count with the request. On success the server wallet
        // replaces both the persisted wallet and the player's hint count, with the amount cast to
        // int; on error nothing local changes.
        Spitfire.QueueExecutor.QueueRequest<CommerceWallet>(new RequestGetBalance
        {
            currency = HintsCurrencyId,
            localAmount = Singleton<UserProperties>.Instance.playerProgress.hints
        },
        (wallet, error) =>
        {
            if (error == null)
            {
                Spitfire.Persistence.Put(PersistenceCommerceHintWallet, wallet);
                Singleton<UserProperties>.Instance.playerProgress.hints = (int)wallet.amount;
            }
        });
    }

    public void RequestPurchaseHistory()
    {
        Spitfire.QueueExecutor.QueueRequest<PurchaseHistory>
        (new RequestPurchaseHistory(), (response, error) =>
        {
            // A null response ends processing without touching organic-install status or spend.
            if (response == null) { return; }

            Singleton<UserProperties>.Instance.IsOrganicInstall = response.IsOrganicUser;
            // Organic status is set even when there is no purchase history; spend is then left as
            // it was.
            if (!response.HasHistoricPurchases) { return; }

            // Recomputes the total from zero and overwrites GrossSpendUsd, e.g. two hint_pack_1
            // and one wb_hp_m_sale give 2 × 0.99 + 3.99 = 5.97. Unknown product names are logged
            // and add nothing.
            float amountSpent = 0;
            foreach(var purchase in response.HistoricPurchases)
            {
                Product product = GetProduct(purchase.ProductName);
                if (product != null)
                {
                    amountSpent += product.GetSpend(purchase.NumProductPurchases);
                }
                else
                {
                    Debug.LogWarning(string.Format("[PurchaseHistory] Didn't find purchased product: {0}", purchase.ProductName));
                }
            }

            Singleton<UserProperties>.Instance.GrossSpendUsd = amountSpent;
        });
    }

    /// <summary>
    /// Adds one unit's price to the running gross spend for a single new purchase; names absent
    /// from the price table add nothing and are not logged.
    /// </summary>
    public void UpdateSpend(CommerceProduct commerceProduct)
    {
        Product product = GetProduct(commerceProduct.name);
        if (product != null)
        {
            Singleton<UserProperties>.Instance.GrossSpendUsd += product.GetSpend();
        }
    }

    Product GetProduct(string name)
    {
        // Returns the first entry whose name list holds this exact, case-sensitive name, or null.
        return _products.FirstOrDefault(pr => pr.Contains(name));
    }

    public void RequestExchangeRate(string purchaseCurrencyCode, Action<ExchangeRate> callback)
    {
        RequestExchangeRate request = new RequestExchangeRate() {purchaseCurrency = purchaseCurrencyCode};
        // The callback receives whatever the executor returns, including on error; the error
        // itself is not passed on.
        Spitfire.QueueExecutor.QueueRequest<ExchangeRate>(request, (exchangeRate, error) =>
        {
            callback(exchangeRate);
        });
    }

    public List<CommerceProduct> HintProducts
    {
        get
        {
            // Falls back to the persisted details only while the list is empty. After that the
            // in-memory list is returned as it is, and only RequestProducts refreshes it.
            if (_hintProducts.Count == 0)
            {
                var commerceDetails = CommerceDetails;
                foreach(var product in commerceDetails.products)
                {
                    _hintProducts.Add(product);
                }
            }
            return _hintProducts;
        }
    }

    public bool HasActiveOffer()
    {
        return CommerceDetails != null && CommerceDetails.HasOffers();
    }

    public bool HasTimeLimitedOffer()
    {
        return CommerceDetails != null && CommerceDetails.HasTimeLimitedOffer();
    }

    public DateTime? GetFurthestOfferEndDate()
    {
        return CommerceDetails != null ? CommerceDetails.GetFurthestOfferEndDate() : null;
    }

    public bool HasOfferCampaignForProduct(CommerceProduct product)
    {
        // Every read of CommerceDetails loads from persistence, so the value is held in a local
        // before use.
        if (CommerceDetails == null)
        {
            return false;
        }

        CommerceDetails commerceDetails = CommerceDetails;
        bool found = commerceDetails.HasOfferForProduct(product);

        if (found)
        {
            Debug.Log("Offer end date " + commerceDetails.offers.First().offerEnds);
            Debug.Log("Offer end date " + commerceDetails.offers.First().offerEnds.ToDateTimeFromUnix());
        }

        return found;
    }

    /// <summary>
    /// Returns the campaign key of the cached offer for this product, or null when there is no such
    /// offer.
    /// </summary>
    string TryGetCampaignKey(CommerceProduct product)
    {
        if (HasOfferCampaignForProduct(product))
        {
            CommerceProductOffer offer = CommerceDetails.GetOfferForProduct(product);
            if (offer != null)
            {
                return offer.campaignKey;
            }
        }

        return null;
    }

    /// <summary>
    /// Reads the persisted details on every access and returns a new empty CommerceDetails when
    /// nothing is stored; the result is not kept in a field.
    /// </summary>
    CommerceDetails CommerceDetails
    {
        get { return Spitfire.Persistence.Get<CommerceDetails>(PersistenceCommerceDetails, new CommerceDetails()); }
    }
}
