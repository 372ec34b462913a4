/*
 * Runs the language picker view. Tapping a new flag sets the language immediately, pulses a
 * temporary copy of that flag and then pops the view. When the view begins to hide, the copy flies
 * to flagDestinationTransform and its sprite replaces that image's sprite. Tapping the current
 * language simply closes the view. candidateFlag and tempFlag carry the selection from SetLanguage
 * through to OnWillHide.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Fenlera;

public class SettingsLanguageController : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup canvasGroup;

	private LanguageFlag candidateFlag;
	private GameObject tempFlag;
	public Transform flagDestinationTransform;

	private Fenlera.ViewController viewController;

	private void Awake()
	{
		// The ViewController must be on this same GameObject, because Start subscribes to its
		// events.
		viewController = GetComponent<Fenlera.ViewController>();
	}

    private void Start()
	{
		viewController.OnWillShow += OnWillShow;
		viewController.OnWillHide += OnWillHide;
    }

	private void OnWillShow()
    {
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1f;
    }

    public void SetLanguage(LanguageFlag flag)
    {
		// Taps are ignored while this object's Animation component is playing.
		if (GetComponent<Animation>().isPlaying) {
			return;
		}
		
		string flagValue = flag.language.ToString();

		if (flagValue != Singleton<Localization>.Instance.language.value)
		{

			Singleton<Localization>.Instance.SetLanguage(flagValue, true);
			candidateFlag = flag;
			// The view takes no more taps until it shows again, so a second flag cannot start
			// another selection while this one animates.
			canvasGroup.blocksRaycasts = false;
			
			tempFlag = new GameObject("TempFlag");
			tempFlag.AddComponent<Image>();
			tempFlag.GetComponent<Image>().sprite = flag.GetComponent<Image>().sprite;
			// Adding an Image also adds a RectTransform, which is why its sizeDelta can be copied
			// here.
			tempFlag.GetComponent<RectTransform>().sizeDelta = flag.GetComponent<Image>().rectTransform.sizeDelta;
			tempFlag.transform.position = flag.transform.position;
			
			Sequence s = DOTween.Sequence();
			s.Append(tempFlag.transform.DOScale(new Vector2(1.3f, 1.3f), 0.2f));
			s.Append(tempFlag.transform.DOScale(new Vector2(1.0f, 1.0f), 0.15f));
			s.Append(tempFlag.transform.DOScale(new Vector2(1.3f, 1.3f), 0.2f));
			s.Play();
			
			// Close runs once the three scale steps finish, after 0.2 + 0.15 + 0.2 = 0.55 seconds.
			s.OnComplete(() =>
				{ 
					Close();
				}
			);

			// Keeping the world position moves the copy out of this view without moving it on
			// screen.
			tempFlag.transform.SetParent(transform.parent, true);
		}
		else
		{
			Close();
		}
	}

	public void Close()
	{
		Singleton<NavigationManager>.Instance.Pop();
	}

	private void OnWillHide()
	{
		canvasGroup.blocksRaycasts = false;
		
		// Both must be set. So hiding after tapping the current language, or after an earlier
		// flight has destroyed tempFlag, starts no animation.
		if (candidateFlag != null && tempFlag != null)
		{
			FlagAnimation(candidateFlag);
		}
	}

	private void FlagAnimation(LanguageFlag flag)
	{
		// default distance 0.65 takes default duration
		float defaultDistance = 0.65f;
		float distance = Vector2.Distance(tempFlag.transform.position.normalized, flag.transform.position.normalized);
		// This compares direction vectors from the origin, not positions, so the distance stays
		// small. Example: a distance of 0.65 gives 0.65 / 0.65 * 1.4 + 0.55 = 1.95 seconds, and a
		// distance of 0 gives 0.55 seconds.
		float duration = distance / defaultDistance * 1.4f + 0.55f;

		tempFlag.transform.DOScale(new Vector2(1.0f, 1.0f), duration * 0.8f);
		tempFlag.transform.DOMove(flagDestinationTransform.position, duration).SetEase(Ease.InOutExpo).OnComplete(()=>
		{
			flagDestinationTransform.GetComponent<Image>().sprite = flag.GetComponent<Image>().sprite;
			// Clearing tempFlag keeps a later OnWillHide from animating the destroyed copy.
			Destroy(tempFlag);
			tempFlag = null;
		}
		);
	}
}
