/*
 * Runs the startup sequence. It sets logging from the environment, starts DOTween and shows the
 * splash view. Once the splash is shown, it loads the systems and polls each frame until they
 * report initialised. It then loads MainScene additively, waits an optional delay, fades the
 * splash out, and destroys the listed objects and itself. AddTo ties the UniRx chain to this
 * component's lifetime.
 */
using System;
using System.Collections;
using DG.Tweening;
using Fenlera;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitialLoader : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_objectsToDestroy;
	[SerializeField]
	private GameObject m_splashView;

	[Tooltip("Only useful for the real game so the splash doesn't flicker weirdly.")]
	[SerializeField]
	private bool m_shouldArtificallyDelay;

	[SerializeField]
	private float m_artificalDelayDuration = 1f;


	private IEnumerator Start()
	{
		Debug.logger.logEnabled = Syreza.Environment.Instance.Logging == Syreza.DebugLog.On;
		
		DOTween.Init();

		yield return new WaitForEndOfFrame();

		m_splashView.CustomActivate(true, null, () => {
			SystemLoader.Instance.LoadSystems();
			// Last waits until the scene-load observable completes before the delay starts, so the
			// splash fades only after MainScene has finished loading.
			Observable.FromCoroutine(WaitForSystemsToLoad)
				.SelectMany(_ => LoadMainSceneAsync())
				.Last()
				.SelectMany(_ => Delay())
				.Do(_ => FadeOutSplash())
				.Subscribe()
				.AddTo(this);
		});
	}

	private IEnumerator WaitForSystemsToLoad()
	{
		while (!SystemLoader.Instance.IsInitialised())
		{
			yield return null;
		}
	}

	private IObservable<long> Delay()
	{
		return Observable.Timer(TimeSpan.FromSeconds(m_shouldArtificallyDelay ? m_artificalDelayDuration : 0));
	}

	private IObservable<AsyncOperation> LoadMainSceneAsync()
	{
		return SceneManager.LoadSceneAsync("MainScene", LoadSceneMode.Additive).AsObservable();
	}

	private void FadeOutSplash()
	{
		m_splashView.CustomActivate(false, 0.1f, Cleanup);
	}

	private void Cleanup()
	{
		foreach (var obj in m_objectsToDestroy)
		{
			Destroy(obj);
		}

		Destroy(gameObject);
	}
}
