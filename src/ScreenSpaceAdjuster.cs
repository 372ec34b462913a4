/*
 * A component whose Start is empty, so attaching it adds no behaviour.
 */
using UnityEngine;

public class ScreenSpaceAdjuster : MonoBehaviour {

	void Start () {
	}
}
