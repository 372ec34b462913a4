using Syreza;
using DG.Tweening;
using Fenlera;
using UnityEngine;

/// <summary>
/// This class will handle the shade displayed when a alert or modal is being presented.
/// </summary>
/// <remarks>
/// This scripts listens for NavigationManager.OnModalWillShow, NavigationManager.OnModalWillHide,
/// AlertViewManagerNew.OnAlertWillShow and AlertViewManagerNew.OnAlertWillHide.  The shade will be shown 
/// when a alert is being presented or a modal view is opened.  But the shade will only be hidden when the 
/// last item has filed(e.g. alert is closing and modal view is being shown).  This is to ensure that the shade
/// always have the expected colors (if modal view is custom and alert not or vice versa - switching colors will
/// not look good).
/// </remarks>
public class ShadeController : MonoBehaviour
{
	[SerializeField, Tooltip("How long should the fade in/out take?")]
	private float fadeDuration = 0.3f;

	private CanvasGroup canvasGroup;

	/// <summary>
	/// Two flags are kept, so the shade fades out only when neither an alert nor a modal still
	/// needs it.
	/// </summary>
	private bool isAlertShowing;
	private bool isModalShowing;

    private float maxValue = 0.95f;

	private Tween currentTween;

	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	private void OnEnable()
	{
		// Subscribes on every enable; OnDisable unsubscribes.
		Fenlera.Singleton<Fenlera.NavigationManager>.Instance.OnModalWillShow += OnModalWillShow;
		Fenlera.Singleton<Fenlera.NavigationManager>.Instance.OnModalWillHide += OnModalWillHide;
		Fenlera.Singleton<Fenlera.AlertViewManagerNew>.Instance.OnAlertWillShow += OnAlertWillShow;
		Fenlera.Singleton<Fenlera.AlertViewManagerNew>.Instance.OnAlertWillHide += OnAlertWillHide;
	}

	private void OnDisable()
	{
		if (Fenlera.Singleton<Fenlera.NavigationManager>.Instance != null)
		{
			Fenlera.Singleton<Fenlera.NavigationManager>.Instance.OnModalWillShow -= OnModalWillShow;
			Fenlera.Singleton<Fenlera.NavigationManager>.Instance.OnModalWillHide -= OnModalWillHide;
		}
		if (Fenlera.Singleton<Fenlera.AlertViewManagerNew>.Instance != null)
		{
			Fenlera.Singleton<Fenlera.AlertViewManagerNew>.Instance.OnAlertWillShow -= OnAlertWillShow;
			Fenlera.Singleton<Fenlera.AlertViewManagerNew>.Instance.OnAlertWillHide -= OnAlertWillHide;
		}
	}

	private void OnModalWillShow(Fenlera.ViewController viewController)
	{
		WBViewController wbViewController = viewController as WBViewController;
		// Only WBViewController modals with UseModalShade turned on affect the shade.
		if (wbViewController != null && wbViewController.UseModalShade)
		{
			isModalShowing = true;
			FadeIn();
		}
	}

	private void OnModalWillHide(Fenlera.ViewController viewController)
	{
		WBViewController wbViewController = viewController as WBViewController;
		if (wbViewController != null && wbViewController.UseModalShade)
		{
			isModalShowing = false;
			// The shade stays while an alert is still shown above the closing modal.
			if (!isAlertShowing)
			{
				FadeOut();
			}
		}
	}

	private void OnAlertWillShow()
	{
		// Cross-promo alerts bring no shade.
		if (AlertViewManagerNew.Instance.IsShowingAlert && AlertViewManagerNew.Instance.CurrentAlert.GetType() != typeof(CrossPromoAlertView))
		{
			isAlertShowing = true;
			FadeIn();
		}
	}

	private void OnAlertWillHide(AlertViewNew alert)
	{
		if (AlertViewManagerNew.Instance.IsShowingAlert && AlertViewManagerNew.Instance.CurrentAlert.GetType() != typeof(CrossPromoAlertView))
		{
			isAlertShowing = false;
			// The shade stays while a modal is open beneath the closing alert, so its colour does
			// not flicker.
			if (!isModalShowing)
			{
				FadeOut();
			}
		}
	}

	private void FadeIn()
	{
		if (currentTween != null)
		{
			currentTween.Kill();
		}

        
        // The shade takes input only after it is fully faded in, and stops taking it after fading
        // out, so it never blocks clicks while hidden.
        currentTween = canvasGroup.DOFade(maxValue, fadeDuration).OnComplete(()=>
        {
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        });
	}

	private void FadeOut()
	{
		if (currentTween != null)
		{
			currentTween.Kill();
		}

		currentTween = canvasGroup.DOFade(0f, fadeDuration).OnComplete(()=>
		   {
		        canvasGroup.interactable = false;
		        canvasGroup.blocksRaycasts = false;
		   }
		);
	}

	/// <summary>
	/// This method will dismiss the current alert, or pop the modal view if no alert is showing.
	/// </summary>
	public void OnClick()
	{
		// Check if alert is showing first...
		if (isAlertShowing)
		{
			// An alert sits above the modal, so it is dismissed before the modal is popped.
			Fenlera.Singleton<Fenlera.AlertViewManagerNew>.Instance.DismissCurrentAlert();
		}
		else if (isModalShowing)
		{
			Fenlera.Singleton<Fenlera.NavigationManager>.Instance.Pop();
		}
	}
}
