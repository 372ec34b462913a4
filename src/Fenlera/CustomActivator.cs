using System;
using DG.Tweening;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// Shows or hides its game object for GameObject.CustomActivate. Subclasses animate the change;
    /// Show is called before the object is activated, and Hide deactivates it when done.
    /// </summary>
    public class CustomActivator : MonoBehaviour
    {
        public virtual void Show(float? delay, Action callback = null)
        {
            gameObject.SetActive(true);
            if (callback != null)
            {
                callback();
            }
        }

        public virtual void Hide(float? delay, Action callback = null)
        {
            gameObject.SetActive(false);
            if (callback != null)
            {
                callback();
            }
        }
    }

    public static class CustomActivatorExtensions
    {
        /// <summary>
        /// Shows or hides the object after the optional delay (game time), through its
        /// CustomActivator when it has one, then runs the callback.
        /// </summary>
        public static void CustomActivate(this GameObject target, bool activate, float? delay = null, Action callback = null)
        {
            if (delay.HasValue && delay.Value > 0f)
            {
                DOTween.Sequence()
                    .AppendInterval(delay.Value)
                    .AppendCallback(() => Activate(target, activate, delay, callback));
            }
            else
            {
                Activate(target, activate, delay, callback);
            }
        }

        private static void Activate(GameObject target, bool activate, float? delay, Action callback)
        {
            if (target == null)
            {
                return;
            }
            CustomActivator activator = target.GetComponent<CustomActivator>();
            if (activator != null)
            {
                if (activate)
                {
                    activator.Show(delay, callback);
                    target.SetActive(true);
                }
                else
                {
                    activator.Hide(delay, callback);
                }
                return;
            }
            target.SetActive(activate);
            if (callback != null)
            {
                callback();
            }
        }
    }
}
