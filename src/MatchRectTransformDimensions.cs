/*
 * Copies the source RectTransform's sizeDelta onto this object's RectTransform once, at Start.
 * Later changes to the source are not followed.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class MatchRectTransformDimensions : MonoBehaviour 
{
	public RectTransform sourceRectTransform;

	RectTransform rectTransform;

	private void Start()
	{
		rectTransform = transform as RectTransform;
		rectTransform.sizeDelta = sourceRectTransform.sizeDelta;
	}
}
