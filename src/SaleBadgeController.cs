/*
 * Drives one sale badge. Init sets the label and colours and gets the image either from a bundled
 * sprite or through ImageDownloader. Once the image is ready, the badge pops in with an elastic
 * scale. After that, every three seconds while its view is active and no alert is showing, it
 * pulses with a fading stroke ring and optional particles. isImageReady gates the spin in Update
 * and every animation path, and the pulse loop is kept as a single coroutine handle that is
 * stopped before any restart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Fenlera;

public class SaleBadgeController : MonoBehaviour
{
	[SerializeField] private Text badgeLabel;
	[SerializeField] private RawImage image;
	[SerializeField] private ImageDownloader imageDownloader;
	[SerializeField] private ParticleSystem particles;
	[SerializeField] private Image stroke;

	private const string spriteFolder = "Sprites/";

	private Coroutine badgeAnimationCoroutine;
	private bool isImageReady;

	public bool useParticles = true;
	public bool useFancyAnimations = true;

	private Vector3 originalScale = Vector3.one;

	private Fenlera.ViewController viewController;
	private bool isViewActive;

	private void Start()
	{
		if (useParticles)
		{
			if (particles == null)
			{
				particles = GetComponentInChildren<ParticleSystem>();
			}
		}
		else if (particles != null)
		{
			Destroy(particles);
			particles = null;
		}

		// Removing the handler before adding it keeps ImageDownloaded registered on this
		// downloader at most once.
		imageDownloader.DownloadedCallback -= ImageDownloaded;
		imageDownloader.DownloadedCallback += ImageDownloaded;

        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 8)) ;
		// The stroke ring starts hidden, and each pulse grows it again from zero.
		stroke.transform.localScale = Vector3.zero;
	}

	private void OnEnable()
	{
		// Disabling the object stops its coroutines, so the pulse loop is restarted here. Before
		// the image is ready, this call does nothing.
		StartAnimationCoroutine();
	}


	private void Update()
	{
		if (!isImageReady) return;
		image.transform.Rotate(Vector3.forward, -0.2f);
	}

	public void Init(ProductBadgeModel badgeModel)
	{
		badgeLabel.text = badgeModel.labelText.ToUpper();
		stroke.color = image.color = badgeModel.GetBackgroundColor();

		// Hides the image instantly; StartAnimation fades it back in once an image is set.
		image.CrossFadeAlpha(0.0f, 0.0f, true);

		// If a sprite name is given but Resources has no such sprite, nothing loads and the badge
		// stays hidden, because the downloader is used only when the name is empty.
		if (!badgeModel.image.IsNullOrEmpty())
		{
			Sprite sprite = Resources.Load<Sprite>(spriteFolder + badgeModel.image);
			if (sprite != null)
			{
				image.texture = sprite.texture;
				ImageDownloaded();
			}
		}
		else
		{
			imageDownloader.Init(badgeModel.imageUrl);
		}

		if (useParticles)
		{
			// particles comes from the inspector or, once Start has run, from a child.
			particles.startColor = badgeModel.GetBackgroundColor();
		}
	}

	private void ImageDownloaded()
	{
		isImageReady = true;
		StartAnimation();
	}

	private void StartAnimation()
	{
		if (!isImageReady) return;

		image.CrossFadeAlpha(1.0f, 0.2f, true);

		// Killing running tweens first stops an earlier pop or pulse from fighting this scale-up
		// from zero to originalScale.
		transform.DOKill();
		transform.localScale = Vector3.zero;
		transform.DOScale(originalScale, 1).SetEase(Ease.OutElastic);

		stroke.DOKill();
		stroke.transform.DOKill();
		stroke.transform.localScale = Vector3.zero;

		StopAnimationCoroutine();
		StartAnimationCoroutine();
	}

	private void StartAnimationCoroutine()
	{
		// OnEnable also calls this method, so both flags are checked here.
		if (!isImageReady || !useFancyAnimations) return;

		StopAnimationCoroutine();

		// A coroutine cannot start on an inactive object. In that case OnEnable starts the loop
		// later.
		if (gameObject.activeInHierarchy)
		{
			badgeAnimationCoroutine = StartCoroutine(AnimationCoroutine());
		}
	}

	private void StopAnimationCoroutine()
	{
		if (badgeAnimationCoroutine != null)
		{
			StopCoroutine(badgeAnimationCoroutine);
			badgeAnimationCoroutine = null;
		}
	}

	private Fenlera.ViewController GetViewController()
	{
		if (viewController == null)
		{
			viewController = GetComponentInParent<Fenlera.ViewController>();
		}

		return viewController;
	}

	private IEnumerator AnimationCoroutine()
	{
		if (!isImageReady)
			yield break;

		while (true)
		{
			yield return new WaitForSeconds(3.0f);

			// The parent ViewController is looked up once and then cached.
			isViewActive = Fenlera.Singleton<Fenlera.NavigationManager>.Instance.IsActiveView(GetViewController());
			if (isViewActive == false || Fenlera.Singleton<Fenlera.AlertViewManagerNew>.Instance.IsShowingAlert == true)
			{
				continue;
			}

			transform.DOKill();
			stroke.DOKill();
			stroke.transform.DOKill();
			badgeLabel.transform.DOKill();

			transform.localScale = originalScale;
			badgeLabel.transform.localScale = Vector3.one;
			stroke.transform.localScale = Vector3.zero;

			stroke.SetAlpha(0.7f);

			if (useParticles)
			{
				particles.Emit(20);
			}

			stroke.transform.DOScale(Vector3.one * 2.0f, 1).SetEase(Ease.OutQuint);
			stroke.DOFade(0.0f, 1);

			badgeLabel.transform.DOScale(originalScale * 0.8f, 1.5f).From().SetEase(Ease.OutElastic);
			// From() plays the label and badge tweens from 80% of full size back up to full size.
			// Waiting for completion puts pulses about four seconds apart: a 3-second wait plus a
			// 1-second tween.
			yield return transform.DOScale(originalScale * 0.8f, 1.0f).From().SetEase(Ease.OutElastic).WaitForCompletion();
		}
	}
}
