using System;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// A screen that NavigationManager pushes and pops. A modal view is shown over the view under
    /// it, which stays shown.
    /// </summary>
    public class ViewController : MonoBehaviour
    {
        public bool isModal;

        public event Action OnWillShow;
        public event Action OnShown;
        public event Action OnWillHide;
        public event Action OnHidden;
        public event Action OnBackPressed;

        internal void Show()
        {
            if (OnWillShow != null)
            {
                OnWillShow();
            }
            gameObject.SetActive(true);
            if (OnShown != null)
            {
                OnShown();
            }
        }

        internal void Hide()
        {
            if (OnWillHide != null)
            {
                OnWillHide();
            }
            gameObject.SetActive(false);
            if (OnHidden != null)
            {
                OnHidden();
            }
        }

        /// <summary>
        /// The device back button: the view's own handler, or a pop when it has none.
        /// </summary>
        internal void BackPressed()
        {
            if (OnBackPressed != null)
            {
                OnBackPressed();
            }
            else
            {
                Singleton<NavigationManager>.Instance.Pop();
            }
        }
    }
}
