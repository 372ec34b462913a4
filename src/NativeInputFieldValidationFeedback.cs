using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(INativeInputField))]
public class NativeInputFieldValidationFeedback : MonoBehaviour
{
	[SerializeField]
	private bool m_useColorFeedback = false;

	[SerializeField]
	private Graphic m_validationGraphic;

	[SerializeField]
	private Color m_validColor = Color.white;

	[SerializeField]
	private Color m_invalidColor = Color.red;


	//---------------------------------------------------------------------------------------
	// MonoBehaviour
	//---------------------------------------------------------------------------------------
	private void Awake()
	{
		if (m_validationGraphic != null && m_useColorFeedback)
		{
			m_validationGraphic.color = m_validColor;
		}
	}


	//---------------------------------------------------------------------------------------
	// Public methods
	//---------------------------------------------------------------------------------------
	public void SetAsValid(bool isValid)
	{
		if (m_validationGraphic != null)
		{
			// Stops a running punch tween and resets the scale, so repeated calls start from the
			// base size.
			m_validationGraphic.transform.DOKill();
			m_validationGraphic.transform.localScale = Vector3.one;

			if (m_useColorFeedback)
			{
				m_validationGraphic.DOKill();
				m_validationGraphic.color = m_validColor;
			}

			if (!isValid)
			{
				if (m_useColorFeedback)
				{
					m_validationGraphic.color = m_invalidColor;
					// The invalid colour stays for 1 second, then fades back to the valid colour
					// over 0.5 seconds.
					m_validationGraphic.DOColor(m_validColor, 0.5f).SetDelay(1.0f);
				}
				m_validationGraphic.transform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 10, 1.0f);
			}
		}
	}
}
