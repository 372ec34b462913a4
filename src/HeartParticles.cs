/*
 * Stretches this object horizontally to the screen-space canvas width, multiplying the canvas's x
 * scale by its width; for example, a scale of 0.5 and a width of 1080 give an x scale of 540.
 */
using UnityEngine;
using DG.Tweening;

public class HeartParticles : MonoBehaviour
{
	void Start () {
        RectTransform rect = GameObject.Find("ScreenSpaceViews").GetComponent<RectTransform>();
        transform.localScale = new Vector3(rect.localScale.x * rect.sizeDelta.x, 1, 1);
	}
}
