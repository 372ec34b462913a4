using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One dot a page; the dot of the shown page is highlighted.
/// </summary>
public class PageIndicatorController : MonoBehaviour
{
	[SerializeField]
	private Image[] m_dots;

	[SerializeField]
	private Color m_activeColor = Color.white;

	[SerializeField]
	private Color m_inactiveColor = new Color(1f, 1f, 1f, 0.4f);

	public void SetActivePage(int page)
	{
		for (int i = 0; i < m_dots.Length; i++)
		{
			m_dots[i].color = i == page ? m_activeColor : m_inactiveColor;
		}
	}
}
