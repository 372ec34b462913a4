/*
 * Draws one random speed between the serialized bounds at start and applies it to every state of
 * the required Animation component.
 */
using UnityEngine;

[RequireComponent (typeof (Animation))]
public class RandomAnimationSpeedSetter : MonoBehaviour {

	private Animation m_animation;
	[SerializeField] private float m_minSpeed = 1f;
	[SerializeField] private float m_maxSpeed = 1f;
	
	void Start()
	{
		m_animation = GetComponent<Animation>();
		// The speed is drawn once and shared by all states; with the default bounds of 1 and 1 it
		// is always 1.
		float speed = Random.Range (m_minSpeed, m_maxSpeed);
		foreach (AnimationState state in m_animation) 
		{
			state.speed = speed;
		}
	}
}
