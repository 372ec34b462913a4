/*
 * Shows a cross-promotion alert. CrossPromoAlertData carries the texts, the ad prefab path, and
 * the event, reward and download values. CrossPromoAlertView.Init fills the labels from that data
 * and spawns the ad prefab under adParentTransform. The view never reads the event, reward and
 * download values; the controller's confirm and cancel callbacks read them from the same data
 * object.
 */
using UnityEngine;
using Fenlera;
using UnityEngine.UI;


public class CrossPromoAlertData : ChoiceAlertData
{
    public string titleText;
    public string bodyText;
    public string confirmButtonText;
    public string adContainerPath;

    public string EventName { get; set; }
    public int? Reward { get; set; }
    public string DownloadUrl { get; set; }
}

public class CrossPromoAlertView : ChoiceAlertViewNew 
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text confirmButtonText;
    [SerializeField] private Transform adParentTransform;

    public override void Init(AlertViewData data)
    {
        base.Init(data);
        // If the data is another AlertViewData type, the cast gives null, so only the base setup
        // runs and the title, button text and ad stay untouched.
        var crossPromoData = data as CrossPromoAlertData;
        if (crossPromoData != null)
        {
            titleText.text = crossPromoData.titleText;
            confirmButtonText.text = crossPromoData.confirmButtonText;


            // The prefab path comes from server config; a missing resource makes Resources.Load
            // return null, and the alert shows with no ad content.
            var adPrefab = Resources.Load<GameObject>(crossPromoData.adContainerPath);
            if (adPrefab != null)
            {
                var adInstance = SpawningHelper.InstantiateUnderWithPrefabTransforms(adPrefab, this.adParentTransform);
                // The body text only appears when the spawned prefab has an AdTextController;
                // otherwise bodyText is dropped.
                var adTextController = adInstance.GetComponent<AdTextController>();
                if(adTextController != null)
                {
                    adTextController.SetText(crossPromoData.bodyText);
                }
            }
        }
    }
}
