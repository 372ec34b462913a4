/*
 * Game-specific purchase manager. It supplies the base manager with hint products from the
 * commerce service, verifies receipts on the server, and tracks revenue once verification
 * succeeds.
 */
using System;
using System.Collections.Generic;
using DavinciConnector;
using Fenlera;
using UnityEngine.Purchasing;
using UniRx;

public class WBIAPManager : IAPManager
{
	public const string AppStoreName = "App Store";
	public const string FacebookStoreName = "Facebook Store";
	public const string GooglePlayStoreName = "Google Play";
	public const string AmazonStoreName = "Amazon Appstore";
	public string StoreName
	{
		get
		{
			// Only Amazon or Google Play is reported; the other name constants are never returned
			// here.
			return IsAmazon () ? AmazonStoreName : GooglePlayStoreName;
		}
	}

	protected override void FetchCommerceProducts(Action onReceivedCommerceProducts)
	{
		// The callback runs on every RequestCommerceDetails response; the response itself is
		// ignored.
		Spitfire.QueueExecutor.ListenToRequests(
			(requestType, response) => onReceivedCommerceProducts(),
			typeof(RequestCommerceDetails)
			);
	}

	protected override List<CommerceProduct> GetAllCommerceProducts()
	{
		return Spitfire.Commerce.HintProducts;
	}

	protected override void ServerVerifyPurchase(CommerceProduct product, string receipt, string receiptTransactionId,
			int price, string currency, Action<bool> onServerVerificationSuccess)
	{
		// Packs the progress into one number, pack times 100 plus level: pack 3, level 7 gives
		// 307.
		int levelIndex = Singleton<UserProperties>.Instance.playerProgress.GetCurrentPack ()*100
			+Singleton<UserProperties>.Instance.playerProgress.GetCurrentLevelInPack();
		
		// Send to server to confirm that it is a valid receipt
		Spitfire.Commerce.VerifyHintInAppPurchase(product, receipt, receiptTransactionId, price, currency, levelIndex,
			verificationSucess =>
		{
			// The verification result goes to the caller before revenue tracking starts, so a
			// failed or missing exchange rate does not delay the purchase flow.
			onServerVerificationSuccess(verificationSucess);
			
			if (verificationSucess) 
			{
				Spitfire.Commerce.RequestExchangeRate(
					currency,
					exchangeRate =>
					{
						if(exchangeRate != null)
						{
						 	// Price is divided by 100 and then by the rate: 199 at rate 1.0 gives
						 	// 1.99. No revenue is tracked when the rate is null.
						 	float actualPrice = ((float)price) / 100.0f / exchangeRate.rate;
							TrackingUtils.TrackRevenue(actualPrice);
						}
					});
			}
		});
	}

	protected override bool IsAmazon()
	{
		return Syreza.Environment.Instance.AndroidInstalledFrom == Syreza.AndroidStore.Amazon;
	}

	private void OnDestroy(){}
}
