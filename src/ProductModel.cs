/*
 * Builds the display model for one commerce product from its price and its optional server config.
 * Without a config, the label is the amount followed by a localized hints word. With a config, it
 * may supply a label template, an offer config and a badge model. Whether the product has an offer
 * or a badge is held as a nullable reference, which IsOffer and HasBadge test.
 */
using DavinciConnector;
using Fenlera;
using System;
using UnityEngine;

public class ProductModel
{
    public string labelText;
    public string priceText;
    public ProductBadgeModel badgeModel;
    public string productId;

    private readonly CommerceProduct _commerceProduct;
    private OfferConfig _offerConfig;

    public Action<ProductModel> OnClick;

    public ProductModel(CommerceProduct commerceProduct, ProductConfigManager productConfigManager, IAPManager iapManager)
    {
        _commerceProduct = commerceProduct;
        priceText = iapManager.GetPriceString(commerceProduct);

        //check for existing product config
        if (!productConfigManager.HasConfig(commerceProduct.name))
        {
            // E.g. Amount 50 gives "50 " followed by the upper-case localized main_stats_hints
            // text.
            labelText = string.Format("{0} {1}", _commerceProduct.Amount, Localization.Instance.GetUpperCaseString("main_stats_hints"));
        }
        else
        {
            ProductConfig productConfig = productConfigManager.GetConfig(commerceProduct.name);

            // With a config but an empty Label, labelText stays null; the amount fallback is used
            // only when no config exists.
            if (!productConfig.Label.IsNullOrEmpty())
            {
                // The placeholders are filled in, e.g. "{hint_amount} {hint_text}" with Amount 50
                // becomes "50", a space and the localized text.
                labelText = productConfig.Label
                    .Replace("{hint_amount}", _commerceProduct.Amount.ToString())
                    .Replace("{hint_text}", Localization.Instance.GetUpperCaseString("main_stats_hints"));
            }

            //define offer model
            if (productConfig.HasOffer())
            {
                _offerConfig = productConfigManager.GetOfferConfig(commerceProduct.name);
            }

            //define badge model
            if (productConfig.HasBadge())
            {
                BadgeConfig bConfig = productConfig.BadgeConfig;
                badgeModel = new ProductBadgeModel();
                badgeModel.image = bConfig.Image;
                badgeModel.imageUrl = bConfig.ImageUrl;
                badgeModel.SetBackgroundColor(bConfig.BackgroundColor);

                // A literal Label wins over LabelKey; with neither set, the badge label stays
                // null.
                if (!bConfig.Label.IsNullOrEmpty())
                {
                    badgeModel.labelText = bConfig.Label;
                }
                else if (!bConfig.LabelKey.IsNullOrEmpty())
                {
                    badgeModel.labelText = Localization.Instance.GetUpperCaseString(bConfig.LabelKey);
                }
            }
        }
    }

    public bool HasBadge
    {
        get { return badgeModel != null; }
    }

    public CommerceProduct CommerceProduct
    {
        get { return _commerceProduct; }
    }

    public string Sku
    {
        get { return _commerceProduct.name; }
    }

    public bool IsOffer
    {
        get { return _offerConfig != null; }
    }

    public bool IsReplacementProduct
    {
        get
        {
            // Reads _offerConfig directly, so this property and ReplacementSku need IsOffer to be
            // true.
            return _offerConfig.IsReplacementProduct;
        }
    }

    public string ReplacementSku
    {
        get { return _offerConfig.ReplacementSku; }
    }

    public override string ToString()
    {
        return "ProductModel productId: " + productId + " sku: " + Sku + " hasBadge: " + HasBadge;
    }
}
