using UnityEngine;
using UnityEngine.UI;

namespace Fenlera
{
    /// <summary>
    /// Sits on an ad or cross-promotion prefab and shows the body text given to it, in its Text or,
    /// when none is set, the first Text below it.
    /// </summary>
    public class AdTextController : MonoBehaviour
    {
        [SerializeField]
        private Text m_text;

        public void SetText(string text)
        {
            if (m_text == null)
            {
                m_text = GetComponentInChildren<Text>(true);
            }

            if (m_text == null)
            {
                Debug.LogWarning("[AdTextController] No Text to show: " + text);
                return;
            }

            m_text.text = text;
        }
    }
}
