/*
 * Places this UI object horizontally beside another RectTransform, to its right or to its left
 * with padding, on Start and whenever DoAlignment is called. Before placing, it registers itself
 * with the target's ResizeWidthToText, so a later width change on the target re-runs the
 * alignment.
 */
using UnityEngine;

public class Align : MonoBehaviour {

	public GameObject rightOf;
	public GameObject leftOf;
	public GameObject above;
	public GameObject below;
	public int paddingLeft;
	public int paddingRight;
	public int paddingTop;
	public int paddingBottom;
	public bool compensateCenterPivot = false;

	// Use this for initialization
	void Start () {
		DoAlignment();
	}

	/// <summary>
	/// Only rightOf and leftOf are handled; when both are set, PlaceToLeft runs last and its x
	/// wins.
	/// </summary>
	public void DoAlignment() {
		if (rightOf != null) {
			PlaceToRight();
		}
		if (leftOf != null) {
			PlaceToLeft();
		}
	}

	void PlaceToRight() {
		SetAlignmentRelation(rightOf);
		
		RectTransform rectTransform = (RectTransform)rightOf.transform;
		float x = rectTransform.position.x;
		float width = rectTransform.sizeDelta.x;

		if (compensateCenterPivot) {
			RectTransform rt = (RectTransform) this.transform;
			x += rt.sizeDelta.x / 2;
		}

		x += paddingLeft;
		// A target at x 100 with width 50 and paddingLeft 10 gives x 160; y is kept and z is set
		// to 1.
		this.transform.position = new Vector3(x + width, this.transform.position.y, 1);
	}

	void PlaceToLeft() {
		SetAlignmentRelation(leftOf);
		
		RectTransform rectTransform = (RectTransform) leftOf.transform;
		float x = rectTransform.position.x;
		
		if (compensateCenterPivot) {
			x -= rectTransform.sizeDelta.x / 2;
		}

		x -= paddingRight;
		this.transform.position = new Vector3(x, this.transform.position.y, 1);
	}

	void PlaceAbove() {
	}

	void PlaceBelow() {
	}

	void SetAlignmentRelation(GameObject go) {
		ResizeWidthToText resizeScript = go.GetComponent<ResizeWidthToText>();
		if (resizeScript != null) {
			resizeScript.alignmentRelation = this;
		}
	}
}
