/*
 * Level-complete screen shown through the navigation stack. The static Open overloads set the
 * brain-size labels, board size and theme on the single instance and push its view. After that,
 * the view's "LevelCompleteView" animation drives the screen: it shows the new brain size and
 * plays a star burst. It also pauses itself while an interstitial ad shows and resumes when the ad
 * is dismissed. Listeners hear through static events when the screen starts hiding and when it has
 * hidden.
 */
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Syreza;
using Fenlera;
using UnityEngine.Analytics;
using DG.Tweening;

public class LevelCompleteController : MonoBehaviour
{
	public GameObject brain;
	public GameObject particleSystem;
	public Text messageLabel;
	public Text brainSizeLabel;
	public Text brainSizeTitleLabel;

	int boardSize;
	int newBrainSize;
	/// <summary>
	/// Static so the static Open methods can reach the view. It is set in Awake, so Open only works
	/// after an instance has woken.
	/// </summary>
	static WBViewController viewController;
	GameObject particleSystemInstance;
	public static event Action OnViewWillHide;
	public static event Action OnViewHidden;

	void Awake()
	{
		viewController = GetComponent<WBViewController>();
	}

	void Start()
	{
		viewController.OnShown += OnShow;
		viewController.OnHidden += OnHidden;
	}

	void OnShow()
	{
		// Range with integer bounds excludes the upper one, so the key picks one of 19 cheers, 0
		// to 18.
		messageLabel.text = Singleton<Localization>.Instance.GetString("random_cheer_" + UnityEngine.Random.Range(0, 19)).ToUpper();
		GetComponent<Animation>().Play("LevelCompleteView");
		// Subscribed while the view is shown and removed in OnHidden, so dismissals only resume
		// the animation on a visible screen.
		Singleton<AdManager>.Instance.OnInterstitialDismissed += InterstitialDismissed;
	}

	void OnHidden()
	{
		if (OnViewHidden != null) {
			OnViewHidden ();
		}

		Singleton<AdManager>.Instance.OnInterstitialDismissed -= InterstitialDismissed;
	}

	public static void Open(bool isChallenge)
	{
		var levelCompleteController = viewController.GetComponent<LevelCompleteController>();
		levelCompleteController.brainSizeLabel.enabled = false;
		levelCompleteController.brainSizeTitleLabel.enabled = false;
		// Board size 0 is what ShowInterstitialAd later passes to the ad manager for level
		// completions with no brain-size change.
		levelCompleteController.boardSize = 0;

		viewController.ApplyTheme(
			 isChallenge ?
			 Singleton<CampaignManager>.Instance.CampaignTheme()
			:Singleton<CampaignManager>.Instance.DefaultTheme());

		Singleton<NavigationManager>.Instance.Push(viewController);
	}

	public static void Open(int previousBrainSize, int newBrainSize, int boardSize, bool isChallenge)
	{
		var levelCompleteController = viewController.GetComponent<LevelCompleteController>();
		levelCompleteController.brainSizeLabel.enabled = true;
		levelCompleteController.brainSizeTitleLabel.enabled = true;
		levelCompleteController.newBrainSize = newBrainSize;
		// The previous size is shown first; ShowNewBrainSize swaps in the new value later in the
		// sequence.
		levelCompleteController.brainSizeLabel.text = previousBrainSize.ToString();
		levelCompleteController.boardSize = boardSize;

		viewController.ApplyTheme(
			isChallenge ?
			Singleton<CampaignManager>.Instance.CampaignTheme()
			:Singleton<CampaignManager>.Instance.DefaultTheme());
		
		Singleton<NavigationManager>.Instance.Push(viewController);
	}

	void InterstitialDismissed()
	{
		// Resumes the animation that ShowInterstitialAd paused.
		GetComponent<Animation>()["LevelCompleteView"].speed = 1;
	}

	void AnimationOutStarted()
	{
		if (OnViewWillHide != null) {
			OnViewWillHide ();
		}
	}

	void AnimationCompleted()
	{
		Singleton<NavigationManager>.Instance.Pop();
	}

	IEnumerator AddStars()
	{
		// A destroyed instance compares equal to null, so each run after the previous burst was
		// destroyed creates a fresh one under the brain.
		if (particleSystemInstance == null)
		{
			particleSystemInstance = Instantiate(particleSystem, brain.transform.position, Quaternion.identity);
			particleSystemInstance.transform.SetParent(brain.transform);
		}

		var particles = particleSystemInstance.GetComponent<ParticleSystem>();

		particles.Play();
		// Emits for two seconds, then waits one particle lifetime so live particles fade before
		// the object is destroyed.
		yield return new WaitForSeconds(2);
		particles.Stop();
		yield return new WaitForSeconds(particles.startLifetime);

		Destroy(particleSystemInstance);
	}

	void ShowNewBrainSize()
	{
		brainSizeLabel.text = string.Empty + newBrainSize;
	}

	void ShowInterstitialAd()
	{
		var animation = GetComponent<Animation>();
		// Speed 0 freezes the animation until InterstitialDismissed restores it.
		animation["LevelCompleteView"].speed = 0.0f;

		Singleton<AdManager>.Instance.TryToShowInterstitial(boardSize);
	}
}
