/*
 * While a pointer drags, each physics step enables the joint and moves its connected anchor to the
 * world touch point; otherwise the joint is disabled.
 */
using UnityEngine;

namespace Elnetec.DragSystem
{
	public class AnchorDrag : BaseDrag
	{
		[Tooltip("Make sure the joint you want is the first one in the GameObject component list, or select the correct one, since a GameObject can contain multiple joints")]
		public AnchoredJoint2D JointToDrag;
		
		private void FixedUpdate ()
		{
			if (currentTouchPoint.HasValue)
			{
				JointToDrag.enabled = true;
				JointToDrag.connectedAnchor = currentTouchPoint.Value;
			}
			else
			{
				JointToDrag.enabled = false;
			}
		}
	}
}
