/*
 * Caches product configs by SKU from each commerce details response. Products whose config string
 * is empty, or whose JSON deserializes to null, are skipped. Later responses overwrite entries for
 * the same name but never remove old ones.
 */
using DavinciConnector;
using Fenlera;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class ProductConfigManager : MonoBehaviour
{

    // Map from sku -> product config
    [SerializeField] private Dictionary<string, ProductConfig> productConfigMap = new Dictionary<string, ProductConfig>();

    void Start()
    {
        Spitfire.QueueExecutor.ListenToRequests(
            (request, response) =>
            {
                StoreProductConfig(response as CommerceDetails);
            }, typeof(RequestCommerceDetails));
    }

    private void StoreProductConfig(CommerceDetails commerceDetails)
    {
        foreach (CommerceProduct commerceProduct in commerceDetails.products)
        {
            if (!commerceProduct.config.IsNullOrEmpty())
            {
                ProductConfig config = JsonConvert.DeserializeObject<ProductConfig>(commerceProduct.config);
                if (config != null)
                {
                    // Keyed by the product name, which the other methods here treat as the SKU.
                    productConfigMap[commerceProduct.name] = config;
                }
            }
        }
    }

    public ProductConfig GetConfig(string sku)
    {
        // Throws KeyNotFoundException for an unknown SKU, so check HasConfig first, as
        // HasOfferConfig does.
        return productConfigMap[sku];
    }

    public bool HasConfig(string sku)
    {
        return productConfigMap.ContainsKey(sku);
    }

    public OfferConfig GetOfferConfig(string sku)
    {
        return GetConfig(sku).OfferConfig;
    }

    public bool HasOfferConfig(string sku)
    {
        return HasConfig(sku) && GetConfig(sku).HasOffer();
    }
}
