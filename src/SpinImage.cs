/*
 * Turns the attached Image by targetRotation degrees with a DOTween sequence, looping forever with
 * a pause between turns when repeatDelay is positive. Spin ignores calls while a sequence is
 * playing; otherwise it resets and builds a new sequence from upright. ResetState kills the
 * sequence and restores identity rotation, and runs on every disable, so a spinning image always
 * comes back upright.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SpinImage : MonoBehaviour 
{
    [SerializeField] float targetRotation = 360f;
    [SerializeField] float duration = 1f;
    [SerializeField, Tooltip("How long should the tween wait before repeating? If 0 then none.")]
    float repeatDelay = 2f;
    [SerializeField] bool shouldSpinOnEnable = false;

    Sequence rotate;
    Image imageToSpin;

    void Awake() 
    {
        imageToSpin = GetComponent<Image>();
    }

    void OnEnable() 
    {
        if (shouldSpinOnEnable)
        {
            Spin();
        }
    }

    void OnDisable()
    {
        ResetState();
    }

    public void Spin() 
    {
        // A finished or killed sequence does not count as playing, so Spin then builds a new one.
        if (rotate != null && rotate.IsPlaying())
        {
            return;
        }

        ResetState();

        rotate = DOTween.Sequence();
        // LocalAxisAdd adds the angle to the current rotation, so 360 gives a full turn instead of
        // ending where it began.
        rotate.Append(imageToSpin.transform.DOLocalRotate(new Vector3(0, 0, targetRotation), duration, RotateMode.LocalAxisAdd));
        if (repeatDelay > 0)
        {
            rotate.AppendInterval(repeatDelay);
            // -1 loops without end; with repeatDelay 0 or less the turn plays once.
            rotate.SetLoops(-1);
        }
    }

    public void ResetState()
    {
        if (rotate != null)
        {
            // Kill(true) completes the tween before killing it; rotation is then forced to
            // identity in either case.
            rotate.Kill(true);
        }
        imageToSpin.transform.localRotation = Quaternion.identity;
    }
}
