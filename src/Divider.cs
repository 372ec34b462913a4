/*
 * Counts calls to FlushQueFlux, and on every twentieth call it slides a pulse icon out to the
 * right and back home. The icon is visible only while it moves. StartPulse sets the movingOut
 * flag, and Update runs the two phases one after the other.
 */
using UnityEngine;
using UnityEngine.UI;

public class Divider : MonoBehaviour
{
	private int flushCount;
	public Image divideIconPulsator;
	public RectTransform parent;
	private bool movingOut, movingBack;
	private Vector3 targetPosition, homePosition;

	public void FlushQueFlux()

	{
		// The counter stops at 20, so the twentieth call starts the pulse and resets the counter
		// to zero. Calls 1 to 19 only count.
		if (flushCount < 20)
		{
			flushCount++;
		}
		if (flushCount == 20)
		{
			flushCount = 0;

			StartPulse();
		}
	}
	
	void StartPulse()
	{
		homePosition = divideIconPulsator.transform.localPosition;
		divideIconPulsator.color = WithAlpha(true);
		movingOut = true;
		flushCount = 0;
		// The target is two icon widths along local x with y at zero. For example, an icon 40 wide
		// travels to (80, 0, 0) at 600 units per second.
		targetPosition = new Vector3 (divideIconPulsator.GetComponent<RectTransform> ().sizeDelta.x * 2, 0, 0);
	}

	void Update()
	{
		if (movingOut)
		{
			float speed = 600;
			divideIconPulsator.transform.localPosition = Vector3.MoveTowards (divideIconPulsator.transform.localPosition, targetPosition, speed * Time.deltaTime);

			// MoveTowards lands exactly on the target once the remaining distance fits in one
			// frame's step, so an exact comparison ends the phase.
			if (targetPosition.x == divideIconPulsator.transform.localPosition.x) {
				if (targetPosition.y == divideIconPulsator.transform.localPosition.y) {
					Debug.Log ("Reached Target");
					movingOut = false;
					movingBack = true;
				}
			}
		}

		if(movingBack)
		{
			float speed = 600;
			divideIconPulsator.transform.localPosition = Vector3.MoveTowards(divideIconPulsator.transform.localPosition, homePosition, speed * Time.deltaTime);

			if(divideIconPulsator.transform.localPosition.x == homePosition.x) 
			{
				if(divideIconPulsator.transform.localPosition.y == homePosition.y)
				{
					Debug.Log ("Reached Home");
					movingOut = false;
					movingBack = false;
					divideIconPulsator.color = WithAlpha(false);
				}
			}
		}
	}

	Color WithAlpha(bool visible)
	{
		Color color = divideIconPulsator.color;
		color.a = visible ? 1.0F : 0.0F;
		return color;
	}
}
