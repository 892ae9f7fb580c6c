/*
 * Each physics step, while the hinge is enabled and uses limits, reports its scaled speed to the
 * event for the limit it rests on.
 */
using UnityEngine;

namespace Elnetec.Utilities
{
    [RequireComponent(typeof(HingeJoint2D))]
    public class HingeJointEventTrigger2D : CustomComponent
    {
        public float Sensitivity = 0.02f;
        public float VelocityToStrength;

        public UnityEventFloat OnUpperLimit;
        public UnityEventFloat OnLowerLimit;
        
        private HingeJoint2D j;

        private void FixedUpdate()
        {
            if (j == null)
                j = GetComponent<HingeJoint2D>();

            if (!j.isActiveAndEnabled || !j.useLimits)
                return;

            // VelocityToStrength defaults to 0, which fires nothing; at 0.01, joint speed 50 gives
            // 0.5. An event fires on every step spent at a limit above Sensitivity.
            var strength = Mathf.Abs(j.jointSpeed) * VelocityToStrength;
            if (strength > Sensitivity)
            {
                switch (j.limitState)
                {
                    case JointLimitState2D.UpperLimit:
                        OnUpperLimit.Invoke(strength);
                        break;
                    case JointLimitState2D.LowerLimit:
                        OnLowerLimit.Invoke(strength);
                        break;
                }
            }
        }
    }
}
