/*
 * Waits 0.3 seconds after the object starts, then moves the required Canvas onto the sorting layer
 * named in the inspector.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class ChangeSortingLayerOnStart : MonoBehaviour
{
	[SerializeField]
	private string sortingLayer = "Default";

	//- - - Private Methods - - -

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(0.3f);
		GetComponent<Canvas>().sortingLayerName = sortingLayer;
	}
}
