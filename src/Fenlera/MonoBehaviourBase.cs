using System;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// Adds the engine's Invoke, InvokeRepeating and CancelInvoke for a method group of this
    /// behaviour, so callers need not spell the method's name as a string.
    /// </summary>
    public class MonoBehaviourBase : MonoBehaviour
    {
        public void Invoke(Action method, float time)
        {
            Invoke(method.Method.Name, time);
        }

        public void InvokeRepeating(Action method, float time, float repeatRate)
        {
            InvokeRepeating(method.Method.Name, time, repeatRate);
        }

        public void CancelInvoke(Action method)
        {
            CancelInvoke(method.Method.Name);
        }
    }
}
