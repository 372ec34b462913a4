using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// A stack of views over the root view. A pushed view is shown and the one under it hidden,
    /// unless the pushed view is modal; a pop shows the view under it again. The device back
    /// button goes to the top view, unless an alert is shown.
    /// </summary>
    public class NavigationManager : Singleton<NavigationManager>
    {
        [SerializeField]
        private ViewController m_rootViewController;

        private readonly List<ViewController> m_stack = new List<ViewController>();

        public event Action<ViewController> OnModalWillShow;
        public event Action<ViewController> OnModalWillHide;

        public ViewController CurrentView
        {
            get { return m_stack.Count > 0 ? m_stack[m_stack.Count - 1] : null; }
        }

        public bool IsActiveView(ViewController viewController)
        {
            return CurrentView == viewController;
        }

        /// <summary>
        /// The views wake with the scene; all but the root are put away until pushed.
        /// </summary>
        private void Start()
        {
            foreach (ViewController view in FindObjectsOfType<ViewController>())
            {
                if (view != m_rootViewController && !m_stack.Contains(view))
                {
                    view.gameObject.SetActive(false);
                }
            }
            if (m_rootViewController != null && m_stack.Count == 0)
            {
                Push(m_rootViewController);
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && CurrentView != null && !Singleton<AlertViewManagerNew>.Instance.IsShowingAlert)
            {
                CurrentView.BackPressed();
            }
        }

        public void Push(ViewController viewController)
        {
            if (m_stack.Contains(viewController))
            {
                return;
            }
            ViewController previous = CurrentView;
            m_stack.Add(viewController);
            Debug.Log("Navigation: push " + viewController.name);
            if (viewController.isModal)
            {
                if (OnModalWillShow != null)
                {
                    OnModalWillShow(viewController);
                }
            }
            else if (previous != null)
            {
                previous.Hide();
            }
            InvokePushOnViewController(viewController);
        }

        /// <summary>
        /// Shows the pushed view, or the one a pop uncovers; subclasses add their own work around it.
        /// </summary>
        protected virtual void InvokePushOnViewController(ViewController pushedViewController)
        {
            pushedViewController.Show();
        }

        /// <summary>
        /// Takes the top view away and shows the one under it; the root view is never popped.
        /// </summary>
        public void Pop()
        {
            if (m_stack.Count <= 1)
            {
                return;
            }
            ViewController top = CurrentView;
            m_stack.RemoveAt(m_stack.Count - 1);
            Debug.Log("Navigation: pop " + top.name);
            if (top.isModal && OnModalWillHide != null)
            {
                OnModalWillHide(top);
            }
            top.Hide();
            if (!top.isModal)
            {
                InvokePushOnViewController(CurrentView);
            }
        }

        public void PopToRoot()
        {
            while (m_stack.Count > 1)
            {
                Pop();
            }
        }
    }
}
