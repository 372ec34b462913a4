/*
 * Swaps between a standard hint button and a timed-offer hint button. Each commerce details
 * response from the queue executor triggers a check of the commerce state. A time-limited offer
 * with a known end date shows the offer button and starts the TimedOfferController countdown;
 * otherwise the standard button shows. When that countdown ends, products are requested from
 * Commerce again.
 */
using DavinciConnector;
using Fenlera;
using System;
using UnityEngine;

[RequireComponent(typeof(TimedOfferController))]
public class HintButtonsSwapController : MonoBehaviourBase
{
    [SerializeField] private GameObject standardHintButton;
    [SerializeField] private GameObject offerHintButton;
    private TimedOfferController timedOfferController;

    private void Start()
    {
        timedOfferController = GetComponent<TimedOfferController>();
        // Removing the handler before adding it keeps a single subscription.
        timedOfferController.OnOfferEnd -= OnOfferEndHandler;
        timedOfferController.OnOfferEnd += OnOfferEndHandler;

        ShowStandardHintButton();
        // The lambda ignores both request and response, because the decision is read from Commerce
        // state instead.
        Spitfire.QueueExecutor.ListenToRequests((request, response) =>
        {
            OnServerResponseReceived();
        }, typeof(RequestCommerceDetails));
    }

    private void OnServerResponseReceived()
    {
        DateTime? furthestOfferEnd = Spitfire.Commerce.GetFurthestOfferEndDate();
        if (Spitfire.Commerce.HasTimeLimitedOffer() && furthestOfferEnd.HasValue)
        {
            ShowTimedOfferHintButton();
            timedOfferController.Init(furthestOfferEnd.Value);
        }
        else
        {
            ShowStandardHintButton();
        }
    }

    private void OnOfferEndHandler()
    {
        Spitfire.Commerce.RequestProducts();
    }

    public void ShowStandardHintButton()
    {
        offerHintButton.CustomActivate(false);

        standardHintButton.CustomActivate(true);
    }

    public void ShowTimedOfferHintButton()
    {
        offerHintButton.CustomActivate(true);

        standardHintButton.CustomActivate(false);
    }
}
