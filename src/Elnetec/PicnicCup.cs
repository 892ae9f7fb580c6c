/*
 * Tips the picnic cup over after a delay and moves and resizes its shadow to match. The pose
 * recorded in Awake is restored on every enable, so the cup starts upright again each time it
 * appears.
 */
using UnityEngine;
using UnityEngine.Events;
using Elnetec.Utilities;

namespace Elnetec
{
    public class PicnicCup : CustomComponent
    {
        public UnityEvent OnStartedToRotate;
        public float Delay;
        public CurveAndDuration Rotate;

        public Transform Cup;
        public Transform Shadow;
        public Vector3 ShadowRotatedOffset;
        public Vector3 ShadowRotatedScale;

        private Quaternion cupOriginalRotation;
        private Vector3 shadowOriginalLocalPosition;
        private Vector3 shadowOriginalLocalScale;

        private void Awake()
        {
            // Taken once, before anything is animated, so OnEnable always goes back to the pose
            // set up in the scene.
            cupOriginalRotation = Cup.localRotation;
            shadowOriginalLocalPosition = Shadow.localPosition;
            shadowOriginalLocalScale = Shadow.localScale;
        }

        private void OnEnable()
        {
            Cup.localRotation = cupOriginalRotation;
            Shadow.localPosition = shadowOriginalLocalPosition;
            Shadow.localScale = shadowOriginalLocalScale;
        }

        public void StartRotating()
        {
            // The delay comes before OnStartedToRotate fires, so listeners react when the motion
            // begins rather than when StartRotating is called.
            CallAfter(Delay, () =>
            {
                if (OnStartedToRotate != null)
                {
                    OnStartedToRotate.Invoke();
                }
                // The cup's turn and the shadow's move and scale all share Rotate, so they start
                // and finish together.
                StartCoroutine(Cup.AnimateLocalRotation(-90f, Rotate, AnimationExtensions.RotationAxis.Z));
                // The offset is added to the shadow's position at the moment the delay ends, not
                // to the saved original.
                StartCoroutine(Shadow.AnimateLocalPosition(Shadow.localPosition + ShadowRotatedOffset, Rotate));
                StartCoroutine(Shadow.AnimateLocalScale(ShadowRotatedScale, Rotate));
            });
        }
    }
}
