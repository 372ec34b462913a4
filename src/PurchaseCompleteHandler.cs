/*
 * Turns each purchase result published on the message broker into user feedback. Successful
 * purchases mark the user as a payer and refresh product data; failures show an error only for
 * some reasons.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.Purchasing;
using Fenlera;

public class PurchaseCompleteHandler : MonoBehaviourBase
{
	void Start()
	{
		MessageBroker.Default.Receive<PurchaseResult>()
		.Subscribe(OnPurchaseComplete)
		.AddTo(this);
	}

	private void OnPurchaseComplete(PurchaseResult purchaseResult)
	{
		if(purchaseResult.Success)
		{
			HandleSuccess(purchaseResult);
		}
		else
		{
			HandleError(purchaseResult);
		}
	}

	void HandleSuccess(PurchaseResult purchaseResult)
	{
		Singleton<UserProperties>.Instance.IsPayer = true;

		if(purchaseResult.IsAsynchronous)
		{
			// Asynchronous payments only show a pending notice; the hint count is refreshed only
			// for immediate purchases.
			SnackbarHelper.ShowPurchasePending(purchaseResult.ProductAmount, purchaseResult.Sku);
		}
		else
		{
			SnackbarHelper.ShowNewHintsEarned((int)purchaseResult.ProductAmount);
			Spitfire.Commerce.UpdateAvailableHints();
		}
		
		// Products are re-requested after every success, whether pending or immediate.
		Spitfire.Commerce.RequestProducts(null);
	}

	void HandleError(PurchaseResult purchaseResult)
	{
		switch (purchaseResult.FailureReason) 
		{
		// A missing reason and the reasons grouped below show nothing; any reason not listed also
		// falls through silently.
		case null:
			break;

		case PurchaseFailureReason.ExistingPurchasePending:
		case PurchaseFailureReason.UserCancelled:
		case PurchaseFailureReason.DuplicateTransaction:
		case PurchaseFailureReason.Unknown:
			break;

		case PurchaseFailureReason.SignatureInvalid:
			SnackbarHelper.ShowReceiptVerificationError();
			break;

		case PurchaseFailureReason.PurchasingUnavailable:
		case PurchaseFailureReason.ProductUnavailable:
		case PurchaseFailureReason.PaymentDeclined:
			SnackbarHelper.ShowGenericError();
			break;
		}
	}
}
