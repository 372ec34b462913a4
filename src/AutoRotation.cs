using UnityEngine;

/// <summary>
/// Spins the object every frame by speed degrees per second, per axis.
/// </summary>
public class AutoRotation : MonoBehaviour
{
	public Vector3 speed;

	void Update () {
		transform.Rotate (speed * Time.deltaTime);
	}
}
