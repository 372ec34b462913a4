/*
 * Periodically frees memory: every cleanDelay seconds it unloads unused assets, waits for the end
 * of the frame, then forces a garbage collection.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoGC : MonoBehaviour
{
	public float cleanDelay = 30;
	public bool autoStart = true;

	private Coroutine cleanCoroutine;

	void Awake()
	{
		if (autoStart)
		{
			StartCleaning();
		}
	}

	public void StartCleaning()
	{
		// Stopping first ensures that repeated calls leave only one cleaning loop running.
		StopCleaning ();

		cleanCoroutine = StartCoroutine(CleanCoroutine());
	}

	public void StopCleaning()
	{
		if (cleanCoroutine != null)
		{
			StopCoroutine(cleanCoroutine);
			cleanCoroutine = null;
		}
	}

	private IEnumerator CleanCoroutine()
	{
		while ( true )
		{
			yield return new WaitForSeconds(cleanDelay);
			Resources.UnloadUnusedAssets();
			yield return new WaitForEndOfFrame();
			GC.Collect ();
		}
	}
}
