/*
 * Instantiates and configures a SaleBadge child when the client's StoreBadge property exists and
 * commerce reports an active offer. UpdateBadge rebuilds the model and sets _enabled. TryShowBadge
 * then shows the badge only if _enabled is true and the player has no hints, unless
 * ignoreUserHintAmount is set. Settings and commerce responses rerun UpdateBadge, while balance
 * and hint responses and the parent view's OnWillShow rerun TryShowBadge.
 */
using Syreza;
using Fenlera;
using UnityEngine;

/// <summary>
/// Controls enabling of sales badge. Takes configuration of badge, queries about offers and ads, and determines if the badge should 
/// be enabled or disabled.
/// </summary>
public class SaleBadgeEnableController : MonoBehaviour
{
	public bool useAnimations = true;

	[SerializeField]
	private bool ignoreUserHintAmount;

	private SaleBadgeController _saleBadge;

	private bool _enabled;

	private void Start()
	{
		// Add listener to update badge after requested settings
		Spitfire.QueueExecutor.ListenToRequests((request, response) => UpdateBadge(),
			typeof(DavinciConnector.RequestSettings), 
			typeof(DavinciConnector.RequestCommerceDetails));

		Spitfire.QueueExecutor.ListenToRequests((request, response) => TryShowBadge(),
			typeof(DavinciConnector.RequestGetBalance),
			typeof(DepositHintsRequest),
			typeof(UseHintRequest));

		// Set up listener to enable badge when view becomes active
		var viewController = GetComponentInParent<Fenlera.ViewController>();
		// A ViewController must exist among the parents; without one, this subscription throws.
		viewController.OnWillShow += TryShowBadge;
	}

	private void OnEnable()
	{
		UpdateBadge();
	}

	private void TryShowBadge()
	{
		// Example: with 3 hints and ignoreUserHintAmount false, the badge is hidden even during an
		// active offer; with 0 hints, its visibility follows _enabled.
		if (!ignoreUserHintAmount && Fenlera.Singleton<UserProperties>.Instance.playerProgress.hints > 0)
		{
			if (_saleBadge != null)
			{
				_saleBadge.gameObject.SetActive(false);
			}
		}
		else if (_saleBadge != null)
		{
			_saleBadge.gameObject.SetActive(_enabled);
		}
	}

	private void UpdateBadge()
	{
		// Resetting first means any check below that fails leaves the badge hidden.
		_enabled = false;

		// Load configuration for badge...
		BadgeConfig config = Spitfire.Common.GetClientProperty<BadgeConfig>("StoreBadge");
		if (config != null && Spitfire.Commerce.HasActiveOffer())
		{
			var badgeModel = new ProductBadgeModel();
			badgeModel.imageUrl = config.ImageUrl;
			badgeModel.image = config.Image;
			badgeModel.SetBackgroundColor(config.BackgroundColor);

			if (!config.Label.IsNullOrEmpty() && !config.LabelKey.IsNullOrEmpty())
			{
				Debug.LogWarning("Both label and key were set in the config! Using label!");
			}

			// Label takes priority over LabelKey. If neither is set, labelText is never assigned
			// and IsValid alone decides whether a badge is built.
			if (!config.Label.IsNullOrEmpty())
			{
				badgeModel.labelText = config.Label;
			}
			else if (!config.LabelKey.IsNullOrEmpty())
			{
				badgeModel.labelText = Fenlera.Singleton<Localization>.Instance.GetUpperCaseString(config.LabelKey);
			}

			if (badgeModel.IsValid)
			{
				// The prefab is instantiated once and reused on later updates.
				if (_saleBadge == null)
				{
					GameObject instance = Fenlera.SpawningHelper.InstantiateUnderWithPrefabTransforms(Resources.Load<GameObject>("Prefabs/SaleBadge"), transform);
					_saleBadge = instance.GetComponent<SaleBadgeController>();
				}

				// These are set before Init so that Init's particle colouring sees the chosen
				// useParticles value.
				_saleBadge.useFancyAnimations = _saleBadge.useParticles = useAnimations;
				_saleBadge.Init(badgeModel);
				_enabled = true;
			}
		}

		TryShowBadge();
	}
}
