/*
 * Runs the tutorial paging view. A page change updates the indicator and reads the header from key
 * "intro_" + (page+1) + "h", so page 0 reads intro_1h. The static view set in Awake lets Open push
 * the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;

public class TutorialController : MonoBehaviour
{
	public Text header;

	private static ViewController viewController;

	[SerializeField]
	private PagingScrollViewHandler scrollView;

	[SerializeField]
	private PageIndicatorController pageIndicator;

	private void Awake() {
		viewController = GetComponent<ViewController>();
	}

	private void Start() {
		scrollView.OnPageChanged += OnPageChanged;
	}

	public void OnPageChanged (int page) {
		pageIndicator.SetActivePage(page);
		header.text = Singleton<Localization>.Instance.GetString("intro_" + (page+1) + "h").ToUpper();
	}

	public static void Open() {
		NavigationManager.Instance.Push(viewController);
	}
}
