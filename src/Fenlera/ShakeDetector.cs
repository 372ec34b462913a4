using System;
using UnityEngine;

namespace Fenlera
{
    public class ShakeDetector : Singleton<ShakeDetector>
    {
        private Action OnShake;

        [Tooltip("Minimum level of device 'shake' required to trigger callback")]
        [SerializeField]
        private float accelerometerShakeThreshold = 3.2f;


        //---------------------------------------------------------------------------------------
        // Public
        //---------------------------------------------------------------------------------------
        public void StartPollingForShake(Action shakeCallback, float? threshold = null)
        {
            // Only one listener is kept; a later call replaces the earlier callback and threshold.
            OnShake = shakeCallback;
            if (threshold.HasValue)
            {
                accelerometerShakeThreshold = threshold.Value;
            }
            PollShake();
        }


        //---------------------------------------------------------------------------------------
        // Private
        //---------------------------------------------------------------------------------------
        private void PollShake()
        {
            // Checks every 0.1 seconds after a 2 second delay. Each call adds another repeat, so
            // starting twice runs two polls.
            InvokeRepeating(DetectShake, 2.0f, 0.1f);
        }

        private void DetectShake()
        {
            Vector3 acceleration = Input.acceleration;
            float accX = acceleration.x;
            float accY = acceleration.y;
            float accZ = acceleration.z;

            // In g units; a device at rest reads about 1, so the default 3.2 needs a strong shake.
            float accelerationMagnitude = Mathf.Sqrt(accX * accX + accY * accY + accZ * accZ);

            if (accelerationMagnitude >= accelerometerShakeThreshold)
            {
                if (OnShake != null)
                {
                    OnShake();
                }

                // Restarting the poll gives a 2 second pause after each shake before it can
                // trigger again.
                CancelInvoke(DetectShake);
                PollShake();
            }
        }
    }
}
