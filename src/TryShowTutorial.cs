/*
 * Each time the view reports that it has been shown, waits m_showDelay seconds and opens the
 * tutorial if it has not been shown before. It then saves the tutorialShown flag, so later
 * showings skip it.
 */
using System.Collections;
using Fenlera;
using UnityEngine;

public class TryShowTutorial : MonoBehaviour
{
	[SerializeField]
	private float m_showDelay = 0.9f;

	private void Start()
	{
		GetComponent<ViewController>().OnShown += OnShow;
	}

	private void OnShow()
	{
		StartCoroutine(WaitForShow());
	}

	private IEnumerator WaitForShow()
	{
		yield return new WaitForSeconds(m_showDelay);

		var userProperties = Singleton<UserProperties>.Instance;
		if (!userProperties.playerProgress.tutorialShown)
		{
			TutorialController.Open();
			userProperties.playerProgress.tutorialShown = true;
			userProperties.Save();
		}
	}
}
