/*
 * Binds one store row to a product model. Each Init replaces the row's click handlers with one
 * that calls the model's OnClick, writes the price and the upper-cased label, and shows or hides a
 * sale badge. The badge is created the first time it is needed and reused after that.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StoreProductController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The label showing this row's product label.
    /// </summary>
    [UnityEngine.SerializeField]
    private Text productLabel;

    /// <summary>
    /// The label showing this row's product price.
    /// </summary>
    [UnityEngine.SerializeField]
    private Text priceLabel;

    [UnityEngine.SerializeField]
    private SaleBadgeController saleBadgePrefab;

    private SaleBadgeController saleBadge;

    private EventTrigger eventTrigger;

    private void Awake()
    {
        eventTrigger = GetComponent<EventTrigger>();
    }

    public void Init(ProductModel storeProduct)
    {
        // Clearing first matters because rows are reused for other products. Without it, a tap
        // would also fire the handlers of earlier products.
        eventTrigger.triggers.Clear();

        var entry = new EventTrigger.Entry
        {
            eventID = EventTriggerType.PointerClick
        };
        
        entry.callback.AddListener((eventData) => { storeProduct.OnClick(storeProduct); });

        eventTrigger.triggers.Add(entry);
        
        priceLabel.text = storeProduct.priceText;
        productLabel.text = storeProduct.labelText.ToUpper();

        if (storeProduct.HasBadge)
        {
            AddSaleBadge(storeProduct.badgeModel);
        } else
        {
            HideSaleBadge();
        }
    }

    private void AddSaleBadge(ProductBadgeModel badgeModel)
    {
        if (saleBadge == null)
        {
            saleBadge = Instantiate(saleBadgePrefab);
            // The badge is anchored at the row's left edge, halfway up, and offset 25 right and 44
            // up. SetParent with false keeps these local values instead of converting them from
            // world space.
            saleBadge.transform.localPosition = new UnityEngine.Vector3(25, 44);
            
            var rt = (UnityEngine.RectTransform)saleBadge.transform;
            rt.anchorMin = new UnityEngine.Vector2(0f, 0.5f);
            rt.anchorMax = new UnityEngine.Vector2(0f, 0.5f);
            
            saleBadge.transform.SetParent(gameObject.transform, false);
        } else 
        {
            saleBadge.gameObject.SetActive(true);
        }

        saleBadge.Init(badgeModel);
    }

    private void HideSaleBadge() {
        if (saleBadge != null)
        {
            saleBadge.gameObject.SetActive(false);
        }
    }
}
