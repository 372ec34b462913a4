/*
 * Drives the in-app store view. Each time the view is about to show, it resets the purchase state
 * and decides whether the share panel stays visible. It then either builds product rows or shows a
 * preloader until the IAP manager initialises or a timeout fires. Each row's click leads to
 * PurchaseAction. Every purchase result is published on the UniRx message broker, and a successful
 * purchase rebuilds the rows.
 */
using Syreza;
using DavinciConnector;
using DG.Tweening;
using Fenlera;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Action = System.Action;
using Object = UnityEngine.Object;

public class StoreController : MonoBehaviourBase
{
	public GameObject preloader;

	public RectTransform contentView;

	public RectTransform shareView;

	public bool showShareView;

	public GameObject twitterButton;

	public Text shareText;

	#region Private Members

	private const int HintRewardForSharing = 10;

	/// <summary>
	/// The product row prefab to init several times for each product
	/// </summary>
	[Tooltip("The product row prefab to init several times for each product")]
	[SerializeField]
	private StoreProductController productRowPrefab;

	private Coroutine _waitForIapManagerCoroutine;

	/// <summary>
	/// Rows are keyed by their position in the sorted list and reused when the store is shown
	/// again. Rows beyond the current product count are destroyed.
	/// </summary>
	private readonly Dictionary<int, StoreProductController> _productRows = new Dictionary<int, StoreProductController>();

	/// <summary>
	/// This is static so that OpenFrom can push the store without an instance. It is set in Awake,
	/// so OpenFrom works only after a store instance has woken.
	/// </summary>
	private static ViewController _viewController;

	[SerializeField]
	private WBIAPManager _iapManager;

	[SerializeField]
	private ProductConfigManager _productConfigManager;

	/// <summary>
	/// Non-empty while a purchase is pending, which blocks further PurchaseAction calls. It is
	/// cleared on open, on each show, on failure and when ShowProducts rebuilds the rows after a
	/// success.
	/// </summary>
	private static string _currentPurchaseProductId;

	/// <summary>
	/// Set when a purchase starts and cleared on failure or on the next show. OnWillHide skips the
	/// rewarded-video offer while it is set.
	/// </summary>
	private bool _hasMadePurchase = false;

	private UserProperties _userProperties;

	private Localization _localisation;

	private const float InitializeWaitTime = 20f;

	public static int CurrentLevel;

	public static int CurrentPack;

	/// <summary>
	/// Logged with each product click event and cleared when the view hides.
	/// </summary>
	public static string StoreSessionId;

	#endregion Private Members

	#region Public Members

	public static void OpenFrom(string viewId)
	{
		_currentPurchaseProductId = string.Empty;

		if (ConnectivityHelper.HasInternetConnection)
		{
			NavigationManager.Instance.Push(_viewController);
		} else
		{
			SnackbarHelper.ShowNoNetworkError();
		}
	}

	public void PurchaseAction(ProductModel storeProduct)
	{
		// Clicks are ignored while another purchase is pending, so a double tap cannot start two
		// purchases.
		if (!string.IsNullOrEmpty(_currentPurchaseProductId))
		{
			return;
		}

		Debug.Log("Buying product " + storeProduct.ToString());

		if (_iapManager.IsInitialized())
		{
			_currentPurchaseProductId = storeProduct.productId;
			_hasMadePurchase = true;
			_iapManager.PurchaseProduct(storeProduct.CommerceProduct, OnPurchaseResult);
			Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, "store_product_click", storeProduct.Sku, StoreController.StoreSessionId);
		} else
		{
			var snackbarData = new SnackbarData
			{
				message = _localisation.GetString("could_not_purchase"),
				type = SnackbarType.Error
			};
			
			Singleton<SnackbarManager>.Instance.Show(snackbarData);
		}
	}

	public void ShareOnFacebookAction()
	{
		string message = _localisation.GetString("share_message").Replace("%d", _userProperties.playerProgress.brainSize.ToString());
		string url = Syreza.Environment.Instance.DownloadUrl;
		FacebookHelper.ShareToFeed(url, "WordBrain", message, "http://storage.example/resources/facebook/wordbrain/logo.png", (bool success) => {
			if (success)
			{
				Fabric.Answers.Answers.LogShare("Facebook", message, "post", string.Empty, new Dictionary<string, object>());
				NavigationManager.Instance.Pop();

				// The share charge is used up only once the server confirms the hints. The
				// earned-hints snackbar below is shown without waiting for that answer.
				Spitfire.WordBrainMethods.GiveHints(HintRewardForSharing, DepositHintsRequest.FACEBOOK_SHARE, ((bool result) => {
					if (result)
					{
						_userProperties.playerProgress.hintShareRemaining--;
						_userProperties.Save();
					}
				}));
				SnackbarHelper.ShowNewHintsEarned(HintRewardForSharing);
			}
		});
	}

	public void ShareOnTwitterAction()
	{
		string msg = _localisation.GetString("share_message_short").Replace("%d", _userProperties.playerProgress.brainSize.ToString());
		
		SocialManager.Instance.TwitterShare(msg, success => {
			if (success)
			{
				Fabric.Answers.Answers.LogShare("Twitter", msg, "tweet", string.Empty, new Dictionary<string, object>());
				NavigationManager.Instance.Pop();

				Spitfire.WordBrainMethods.GiveHints(HintRewardForSharing, DepositHintsRequest.TWITTER_SHARE, successServer =>
				{
					if (successServer)
					{
						_userProperties.playerProgress.hintShareRemaining--;
						_userProperties.Save();
					}
				});
				SnackbarHelper.ShowNewHintsEarned(HintRewardForSharing);
			}
		});
	}

	/// <summary>
	/// Keeps the share panel visible only while Twitter is available, showShareView is still true
	/// and share charges remain. Once showShareView is cleared, it stays false, so later showings
	/// keep the panel hidden.
	/// </summary>
	private void TryRemoveShareButtons()
	{
		if (!SocialManager.Instance.IsTwitterAvailable())
		{
			if (twitterButton != null)
			{
				Destroy(twitterButton);
			}
			showShareView = false;
		}

		var hasEnoughShareCharges = _userProperties.playerProgress.hintShareRemaining > 0;
		if (!hasEnoughShareCharges && showShareView)
		{
			showShareView = false;
			shareView.gameObject.SetActive(false);
		} else if (!showShareView)
		{
			shareView.gameObject.SetActive(false);
		}
	}

	private bool CanShare()
	{
		return SocialManager.Instance.IsTwitterAvailable() && _userProperties.playerProgress.hintShareRemaining > 0;
	}
	#endregion Public Members

	#region Private Methods

	private void Awake()
	{
		_viewController = GetComponent<ViewController>();
	}

	private void Start()
	{
		_userProperties = Singleton<UserProperties>.Instance;
		_localisation = Singleton<Localization>.Instance;
		_viewController.OnWillShow += OnWillShow;
		_viewController.OnWillHide += OnWillHide;

	}

	private void OnDestroy()
	{
		_viewController.OnWillShow -= OnWillShow;
		_viewController.OnWillHide -= OnWillHide;
	}

	private void OnEnable()
	{
		_iapManager.OnInitializeSuccess += OnIapInitializeSuccess;
		_iapManager.OnInitializeFailure += OnIapInitializeFailed;
	}

	private void OnDisable()
	{
		CancelInvoke(LoadingTimeout);
		_iapManager.OnInitializeSuccess -= OnIapInitializeSuccess;
		_iapManager.OnInitializeFailure -= OnIapInitializeFailed;
	}

	/// <summary>
	/// Runs before each showing. It resets the purchase state, puts the reward count into the share
	/// text, and then settles the share buttons and the product rows.
	/// </summary>
	private void OnWillShow()
	{
		_currentPurchaseProductId = string.Empty;
		_hasMadePurchase = false;
		shareText.text = string.Format(_localisation.GetUpperCaseString("purchase_desc"), HintRewardForSharing);
		TryRemoveShareButtons();
		TryShowProducts();
	}

	private void OnWillHide()
	{
		StoreSessionId = string.Empty;

		// The rewarded-video alert is offered on leaving only when nothing was bought, the remote
		// config allows it and a video is ready.
		if (!_hasMadePurchase && ShouldShowRewardedVideo)
		{
			if (Singleton<AdManager>.Instance.IsRewardedVideoReady())
			{
				Singleton<AdManager>.Instance.ShowRewardedVideoAlert();
			}
		}
	}

	private bool ShouldShowRewardedVideo
	{
		get { return RewardedVideoConfig.GetConfig().CanUseStorePopupNoPurchase;  }
	}

	private void OnIapInitializeSuccess()
	{
		TryShowProducts();
	}

	private void OnIapInitializeFailed(InitializationFailureReason initializationFailureReason)
	{
		SnackbarHelper.ShowIapManagerError(_iapManager.StoreName);
	}

	private void OnPurchaseResult(PurchaseResult purchaseResult)
	{
		// Every result is broadcast before the store handles it, so other listeners see failures
		// as well as successes.
		UniRx.MessageBroker.Default.Publish(purchaseResult);

		if (purchaseResult.Success)
		{
			PurchaseSucceeded();
		} else
		{
			PurchaseFailed();
		}
	}

	private void PurchaseFailed()
	{
		_currentPurchaseProductId = string.Empty;
		_hasMadePurchase = false;
	}

	private void PurchaseSucceeded()
	{
		ShowProducts();
	}

	private void TryShowProducts()
	{
		if (_iapManager.IsInitialized())
		{
			ShowProducts();
		} else
		{
			ShowLoading();
		}
	}

	/// <summary>
	/// When offline, no timeout is scheduled and the preloader is not turned on. The no-network
	/// snackbar is shown instead.
	/// </summary>
	private void ShowLoading()
	{
		if (ConnectivityHelper.HasInternetConnection)
		{
			preloader.SetActive(true);
			Invoke(LoadingTimeout, InitializeWaitTime);
		} else
		{
			SnackbarHelper.ShowNoNetworkError();
		}
	}

	/// <summary>
	/// If sharing is still possible, the store stays open for the share panel. Otherwise the view
	/// is popped.
	/// </summary>
	private void LoadingTimeout()
	{
		SnackbarHelper.ShowIapManagerError(_iapManager.StoreName);

		if (!CanShare())
		{
			NavigationManager.Instance.Pop();
		}
	}

	/// <summary>
	/// The loading timeout is cancelled first, so a late initialisation does not also report an
	/// error.
	/// </summary>
	private void ShowProducts()
	{
		CancelInvoke(LoadingTimeout);
		preloader.SetActive(false);
		_currentPurchaseProductId = string.Empty;

		var index = 0;

		var products = GetProductsForStore();
		foreach (var model in products)
		{
			StoreProductController rowController = null;
			// Rows are reused by index. A new row is created and parented to the content view only
			// for an index not seen before.
			if (!_productRows.TryGetValue(index, out rowController))
			{
				rowController = Instantiate(productRowPrefab);
				rowController.transform.SetParent(contentView, false);
				_productRows.Add(index, rowController);
			}

			model.OnClick = PurchaseAction;
			rowController.Init(model);

			index++;
		}

		// Rows past the products shown now are removed, so no earlier product stays on sale.
		while (_productRows.ContainsKey(index))
		{
			// For example, with 5 rows left from an earlier showing and 3 products now, indices 3
			// and 4 are destroyed. The loop then stops at the missing index 5.
			Destroy(_productRows[index].gameObject);
			_productRows.Remove(index++);
		}
	}

	private List<ProductModel> GetProductsForStore()
	{
		var unsortedRegularProducts = new List<ProductModel>();
		var offerProducts = new List<ProductModel>();

		var replacementProducts = new List<ProductModel>();

		foreach (var commerceProduct in _iapManager.GetCommerceProductsAvailableInStore())
		{
			// Only products of type 3 that have a wallet amount are kept. The sort below orders by
			// that amount.
			if (commerceProduct.type != 3 || commerceProduct.walletAmount == null) {
				continue;
			}

			var product = new ProductModel(commerceProduct, _productConfigManager, _iapManager);

			// Offer products are listed only when a campaign exists for them. Those that are
			// replacements are also collected, so the products they replace can be hidden.
			if (product.IsOffer)
			{
				if (Spitfire.Commerce.HasOfferCampaignForProduct(commerceProduct))
				{
					offerProducts.Add(product);

					if (product.IsReplacementProduct)
					{
						replacementProducts.Add(product);
					}
				} else
				{
					Debug.Log(string.Format("Got offer product: {0} in product list, but no associated offer campaign found", product.Sku));
				}
			} else
			{
				unsortedRegularProducts.Add(product);
			}
		}

		unsortedRegularProducts.AddRange(offerProducts);

		// Drops every product whose Sku equals the ReplacementSku of a collected replacement
		// offer.
		var products = unsortedRegularProducts.Where(product => replacementProducts.All(rep => rep.ReplacementSku != product.Sku)).ToList();
		// Sorts by wallet amount in ascending order, so amounts 50, 10 and 25 come out as 10, 25,
		// 50. List.Sort is not stable, so products with equal amounts have no guaranteed order.
		products.Sort((x, y) => {
			if (x.CommerceProduct.walletAmount == null || y.CommerceProduct.walletAmount == null)
			{
				return 0;
			}
			
			if (x.CommerceProduct.walletAmount.amount == y.CommerceProduct.walletAmount.amount)
			{
				return 0;
			}
			else if ( x.CommerceProduct.walletAmount.amount < y.CommerceProduct.walletAmount.amount)
			{
				return -1;
			}

			return 1;
		});

		return products;
	}

	#endregion Private Methods
}
