/*
 * Writes the player's saved brain size into the Text on this object. It refreshes when the object
 * is enabled, and again one second after a user-state response arrives.
 */
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
    public class BrainSizeController : MonoBehaviourBase
    {
        private Text brainText;

        private void Awake()
        {
            // Awake caches the Text before OnEnable first calls SetBrainSize.
            brainText = GetComponent<Text>();
        }

        void OnEnable()
        {
            SetBrainSize();
        }

        public void OnUserStateRead(StateResponse response)
        {
            Invoke(SetBrainSize, 1f);
        }

        private void SetBrainSize()
        {
            brainText.text = Singleton<UserProperties>.Instance.playerProgress.brainSize.ToString();
        }
    }
}
