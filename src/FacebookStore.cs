/*
 * Unity Purchasing store backed by Facebook payments for a fixed set of hint packs.
 * RetrieveProducts runs one reactive chain: it fetches product data for every pack's graph id,
 * writes prices and URLs into HintPackages, fetches the user's currency, computes each pack's
 * local price, and builds product descriptions for the callback. Initialize must run first,
 * because it stores the callback and fills the currency-symbol table that the descriptions need.
 * Purchase opens a pack's URL and reports the result to the same callback. The async flag set
 * there stays set until FinishTransaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenlera;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UniRx;

public class FacebookStore : IStore, IStoreExtension
{
	const string UrlPrefix = "https://cdn.example/wordbrainCommon/IAP/";

	[Serializable]
	public class HintPackage
	{
		public string Sku;
		public string Url;
		public string GraphId;
		public double LocalPrice;
		/// <summary>
		/// Prices keyed by currency code, replaced wholesale by UpdatePrices.
		/// </summary>
		public Dictionary<string, double> Price = new Dictionary<string, double>();
		/// <summary>
		/// Becomes true once CalculateLocalPrices has found a nonzero price for the pack.
		/// </summary>
		public bool IsValid { get { return LocalPrice != 0; } }
		public override string ToString()
		{
			return string.Format ("[HintPackage: IsValid={0} sku={1} url={2} graphID={3}]", IsValid, Sku, Url, GraphId);
		}
	}

	/// <summary>
	/// Order matters: UpdatePrices pairs the i-th product model from Facebook with the i-th entry
	/// here, matching the order in which the graph ids were sent.
	/// </summary>
	public readonly HintPackage[] HintPackages = {
		new HintPackage {Sku = "hint_pack_1", GraphId = "GRAPH_ID_HINT_PACK_1", Url = UrlPrefix + "WordBrainHintPack1.html"},
		new HintPackage {Sku = "hint_pack_2", GraphId = "GRAPH_ID_HINT_PACK_2", Url = UrlPrefix + "WordBrainHintPack2.html"},
		new HintPackage {Sku = "hint_pack_3", GraphId = "GRAPH_ID_HINT_PACK_3",  Url = UrlPrefix + "WordBrainHintPack3.html"},
		new HintPackage {Sku = "hint_pack_4", GraphId = "GRAPH_ID_HINT_PACK_4",  Url = UrlPrefix + "WordBrainHintPack4.html"},
		new HintPackage {Sku="wb_hp_s_sale", GraphId="GRAPH_ID_HINT_PACK_S_SALE",  Url = UrlPrefix + "WordBrainHintPack1sale.html"},
		new HintPackage {Sku="wb_hp_m_sale", GraphId="GRAPH_ID_HINT_PACK_M_SALE",  Url = UrlPrefix + "WordBrainHintPack2sale.html"},
		new HintPackage {Sku="wb_hp_l_sale", GraphId="GRAPH_ID_HINT_PACK_L_SALE",  Url = UrlPrefix + "WordBrainHintPack3sale.html"},
		new HintPackage {Sku="wb_hp_xl_sale", GraphId="GRAPH_ID_HINT_PACK_XL_SALE",  Url = UrlPrefix + "WordBrainHintPack4sale.html"},
	};

	/// <summary>
	/// Display data for one currency; IsPre puts the symbol before the amount rather than after it.
	/// </summary>
	struct CurrencyData
	{
		public string Symbol;
		public bool IsPre;
	}

	/// <summary>
	/// Holds the RetrieveProducts subscription so OnDestroy can cancel it.
	/// </summary>
	private CompositeDisposable _disposables = new CompositeDisposable();
	private IStoreCallback _callback;
	private readonly Dictionary<string, CurrencyData> _currencyDataTable = new Dictionary<string, CurrencyData>();
	/// <summary>
	/// True between a purchase reported as asynchronous and the next FinishTransaction.
	/// </summary>
	private bool _isAsynchronous;

	public void Initialize(IStoreCallback callback)
	{
		_callback = callback;

		SetupCurrencyData ();
	}

	public void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products)
	{
		// The request always covers all packs; the requested products only decide which
		// descriptions are returned.
		var graphIds = HintPackages.Select(hintPackage => hintPackage.GraphId).ToList();

		// Each step runs in order. An error from any step, including an exception thrown inside a
		// selector, skips the remaining steps and reaches HandleError.
		Fenlera.FacebookHelper.GetProducts(graphIds)
		.Do(UpdatePrices)
		.SelectMany(_ => GetUserCurrency())
		.Do(CalculateLocalPrices)
		.Select(currencyModel => GetProductDescriptions(currencyModel, products))
		.Do(HandleSuccess)
		.DoOnError(HandleError)
		.Subscribe()
		.AddTo(_disposables);

		UnityEngine.Debug.Log("FacebookStore: RetrieveProducts " + products.Count);
	}

	void HandleSuccess (List<ProductDescription> productDescriptions)
	{
		UnityEngine.Debug.Log("[FacebookStore] HandleSuccess");
		_callback.OnProductsRetrieved (productDescriptions);
	}

	void HandleError (Exception exception)
	{
		UnityEngine.Debug.LogError("[FacebookStore] " + exception);

		// Any failure anywhere in the chain is reported to Unity Purchasing as setup failure with
		// PurchasingUnavailable.
		_callback.OnSetupFailed (InitializationFailureReason.PurchasingUnavailable);
	}

	public void Purchase(ProductDefinition product, string developerPayload)
	{
		// The lookup compares the product id with each pack's Sku, ignoring case.
		var hintPackage = GetHintPackage(product);
		UnityEngine.Debug.Log("PURCHASING: " + hintPackage);

		Fenlera.FacebookHelper.PurchaseItem(hintPackage.Url, 
			model =>
		    {
				// An asynchronous payment counts as success here. The flag is recorded so
				// IsCurrentPurchaseAsynchronous can report it.
				if (model.success || model.isAsynchronous)
		      	{
					_isAsynchronous = model.isAsynchronous;
			  		_callback.OnPurchaseSucceeded (product.storeSpecificId, model.signedRequest, model.paymentId);
		      	}
		      	else
		      	{
					UnityEngine.Debug.LogError("FACEBOOK Payment error " + model.error);
			  		_callback.OnPurchaseFailed (new PurchaseFailureDescription (product.id, PurchaseFailureReason.Unknown, "Purchase error: " + model.error));
		      	}
		    },
			1);
    }

	public void FinishTransaction(ProductDefinition product, string transactionId)
	{
		// Only clears the async flag; nothing else is tracked per transaction.
		_isAsynchronous = false;
	}

	HintPackage GetHintPackage (ProductDefinition productDefinition)
	{
		return HintPackages.FirstOrDefault (hp => string.Equals(hp.Sku, productDefinition.id, StringComparison.OrdinalIgnoreCase));
	}

	public bool IsCurrentPurchaseAsynchronous ()
	{
		return _isAsynchronous;
	}

	public void OnDestroy()
	{
		_disposables.Dispose ();
	}


	/// <summary>
	/// Wraps the callback-based currency lookup in an observable. It emits one model and then
	/// completes, or errors when the model is null, which sends the chain to HandleError.
	/// </summary>
	private IObservable<FacebookCurrencyModel> GetUserCurrency()
	{
		UnityEngine.Debug.Log ("[FacebookStore] GetUserCurrency");
		var currencySubject = new Subject<FacebookCurrencyModel>();

		Fenlera.FacebookHelper.GetCurrency(model =>
			{
				if(model != null)
				{                           
					currencySubject.OnNext(model);
					currencySubject.OnCompleted();
				}
				else
				{
					currencySubject.OnError(new Exception("[FacebookStore] No currency received!"));
				}
			});
		return currencySubject.AsObservable();
	}

	private void UpdatePrices(FacebookProductModel[] productModels)
	{
		UnityEngine.Debug.Log ("[FacebookStore] UpdatePrices");
		for(var i = 0; i < productModels.Length; i++)
		{
			// The whole price dictionary is replaced. The URL is only replaced when Facebook
			// supplies a non-empty one, so the built-in URL otherwise stays.
			HintPackages[i].Price = productModels[i].price;

			if(!productModels[i].url.IsNullOrEmpty())
			{
				HintPackages[i].Url = productModels[i].url;
			}
		}
	}

	private void CalculateLocalPrices(FacebookCurrencyModel currencyModel)
	{
		UnityEngine.Debug.Log ("[FacebookStore] CalculateLocalPrices");

		for (var i = 0; i < HintPackages.Length; i++)
		{
			double localPrice;
			
			// The user's currency is tried first. Failing that, the USD price is multiplied by
			// usdExchangeInverse; for example, 2.00 USD times 0.9 gives 1.80. With neither price,
			// LocalPrice keeps its previous value, which is 0 on the first run, so IsValid stays
			// false.
			if (HintPackages[i].Price.TryGetValue (currencyModel.currency, out localPrice))
			{
				HintPackages[i].LocalPrice = localPrice;
			}
			else if (HintPackages[i].Price.TryGetValue ("USD", out localPrice))
			{
				HintPackages[i].LocalPrice = localPrice * currencyModel.usdExchangeInverse;
			}
			else
			{
				UnityEngine.Debug.LogError ("NOT A VALID PRICE");
			}		
		}
	}

	private string GetPriceString(double price, CurrencyData currencyData)
	{
		// With IsPre set, the symbol leads: EUR 1.5 becomes "€1.50". Otherwise it trails, as in
		// "1.50kr" for SEK. The decimal separator follows the current culture.
		return string.Format(currencyData.IsPre ? "{0}{1:0.00}" : "{1:0.00}{0}", currencyData.Symbol, price);
	}

	private List<ProductDescription> GetProductDescriptions(FacebookCurrencyModel currencyModel, ReadOnlyCollection<ProductDefinition> products)
	{
		UnityEngine.Debug.Log ("[FacebookStore] GetProductDescriptions");

		var result = new List<ProductDescription>();
		// Counts only products that match a pack, so titles run "Hint Pack 1", "Hint Pack 2" and
		// so on in request order.
		var index = 1;
		foreach(var product in products)
		{
			var hintPackage = GetHintPackage(product);
			
			if (hintPackage != null) 
			{
				// If the user's currency is not in the table, the indexer throws. The chain turns
				// that into an error for HandleError.
				var productMetadata = new ProductMetadata(
					GetPriceString(hintPackage.LocalPrice, _currencyDataTable[currencyModel.currency]),
					"Hint Pack " + index, "Hint Pack " + index, 
					currencyModel.currency,
					new decimal(hintPackage.LocalPrice));
				
				var productDescription = new ProductDescription(product.id, productMetadata);
				result.Add(productDescription);
				
				index++;
			}
		}
		return result;
	}

	/// <summary>
	/// Maps currency codes to a display symbol and its position. Only currencies listed here can be
	/// turned into price strings.
	/// </summary>
	private void SetupCurrencyData()
	{
		_currencyDataTable["USD"] = new CurrencyData{ Symbol = "$",IsPre= true};
		_currencyDataTable["SGD"] = new CurrencyData{ Symbol = "S$",IsPre= true};
		_currencyDataTable["RON"] = new CurrencyData{ Symbol = "LEU",IsPre= false};
		_currencyDataTable["EUR"] = new CurrencyData{ Symbol = "€",IsPre= true};
		_currencyDataTable["TRY"] = new CurrencyData{ Symbol = "₺",IsPre= true};
		_currencyDataTable["SEK"] = new CurrencyData{ Symbol = "kr",IsPre= false}; 
		_currencyDataTable["ZAR"] = new CurrencyData{ Symbol = "R",IsPre= true}; 
		_currencyDataTable["BHD"] = new CurrencyData{ Symbol = "BD",IsPre= true};
		_currencyDataTable["HKD"] = new CurrencyData{ Symbol = "HK$",IsPre= true}; 
		_currencyDataTable["CHF"] = new CurrencyData{ Symbol = "Fr.",IsPre= false}; 
		_currencyDataTable["NIO"] = new CurrencyData{ Symbol = "C$",IsPre= true};
		_currencyDataTable["JPY"] = new CurrencyData{ Symbol = "¥",IsPre= true}; 
		_currencyDataTable["ISK"] = new CurrencyData{ Symbol = "kr;",IsPre= false}; 
		_currencyDataTable["TWD"] = new CurrencyData{ Symbol = "NT$",IsPre= true}; 
		_currencyDataTable["NZD"] = new CurrencyData{ Symbol = "NZ$",IsPre= true}; 
		_currencyDataTable["CZK"] = new CurrencyData{ Symbol = "Kč;",IsPre= true}; 
		_currencyDataTable["AUD"] = new CurrencyData{ Symbol = "A$",IsPre= true}; 
		_currencyDataTable["THB"] = new CurrencyData{ Symbol = "฿",IsPre= true}; 
		_currencyDataTable["BOB"] = new CurrencyData{ Symbol = "Bs",IsPre= true}; 
		_currencyDataTable["BRL"] = new CurrencyData{ Symbol = "B$",IsPre= true}; 
		_currencyDataTable["MXN"] = new CurrencyData{ Symbol = "Mex$",IsPre= true}; 
		_currencyDataTable["ILS"] = new CurrencyData{ Symbol = "₪",IsPre= true}; 
		_currencyDataTable["JOD"] = new CurrencyData{ Symbol = "JD",IsPre= false}; 
		_currencyDataTable["HNL"] = new CurrencyData{ Symbol = "L",IsPre= true}; 
		_currencyDataTable["MOP"] = new CurrencyData{ Symbol = "MOP$",IsPre= true}; 
		_currencyDataTable["COP"] = new CurrencyData{ Symbol = "$",IsPre= true}; 
		_currencyDataTable["UYU"] = new CurrencyData{ Symbol = "$U",IsPre= true}; 
		_currencyDataTable["CRC"] = new CurrencyData{ Symbol = "₡",IsPre= true}; 
		_currencyDataTable["DKK"] = new CurrencyData{ Symbol = "kr",IsPre= false}; 
		_currencyDataTable["QAR"] = new CurrencyData{ Symbol = "QR",IsPre= false}; 
		_currencyDataTable["PYG"] = new CurrencyData{ Symbol = "₲",IsPre= true}; 
		_currencyDataTable["EGP"] = new CurrencyData{ Symbol = "E£",IsPre= true}; 
		_currencyDataTable["CAD"] = new CurrencyData{ Symbol = "C$",IsPre= true}; 
		_currencyDataTable["LVL"] = new CurrencyData{ Symbol = "Ls",IsPre= true}; 
		_currencyDataTable["INR"] = new CurrencyData{ Symbol = "₹",IsPre= true}; 
		_currencyDataTable["LTL"] = new CurrencyData{ Symbol = "Lt;",IsPre= false}; 
		_currencyDataTable["KRW"] = new CurrencyData{ Symbol = "₩",IsPre= true}; 
		_currencyDataTable["GTQ"] = new CurrencyData{ Symbol = "Q",IsPre= true}; 
		_currencyDataTable["AED"] = new CurrencyData{ Symbol = "AED",IsPre= false}; 
		_currencyDataTable["VEF"] = new CurrencyData{ Symbol = "Bs.F.",IsPre= true}; 
		_currencyDataTable["SAR"] = new CurrencyData{ Symbol = "SR",IsPre= false}; 
		_currencyDataTable["NOK"] = new CurrencyData{ Symbol = "kr",IsPre= false}; 
		_currencyDataTable["UAH"] = new CurrencyData{ Symbol = "₴",IsPre= true}; 
		_currencyDataTable["DOP"] = new CurrencyData{ Symbol = "RD$",IsPre= true}; 
		_currencyDataTable["CNY"] = new CurrencyData{ Symbol = "¥",IsPre= true}; 
		_currencyDataTable["BGN"] = new CurrencyData{ Symbol = "lev",IsPre= false}; 
		_currencyDataTable["ARS"] = new CurrencyData{ Symbol = "$",IsPre= true}; 
		_currencyDataTable["PLN"] = new CurrencyData{ Symbol = "zł",IsPre= false}; 
		_currencyDataTable["GBP"] = new CurrencyData{ Symbol = "£",IsPre= true}; 
		_currencyDataTable["PEN"] = new CurrencyData{ Symbol = "S/.",IsPre= false}; 
		_currencyDataTable["PHP"] = new CurrencyData{ Symbol = "PhP",IsPre= false}; 
		_currencyDataTable["VND"] = new CurrencyData{ Symbol = "₫",IsPre= false}; 
		_currencyDataTable["RUB"] = new CurrencyData{ Symbol = "pyб",IsPre= false}; 
		_currencyDataTable["RSD"] = new CurrencyData{ Symbol = "RSD",IsPre= false}; 
		_currencyDataTable["HUF"] = new CurrencyData{ Symbol = "Ft",IsPre= false}; 
		_currencyDataTable["MYR"] = new CurrencyData{ Symbol = "RM",IsPre= true}; 
		_currencyDataTable["CLP"] = new CurrencyData{ Symbol = "$",IsPre= true};
		_currencyDataTable["HRK"] = new CurrencyData{ Symbol = "kn",IsPre= false}; 
		_currencyDataTable["IDR"] = new CurrencyData{ Symbol = "Rp",IsPre= true}; 
	}
}
