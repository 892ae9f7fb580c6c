/*
 * Runs a one-shot pop-in sequence: move in by an offset, hold for Wait seconds, move back by the
 * same offset, then destroy the object. Animator triggers and UnityEvents are fired at each stage
 * when they are set. The sequence is a chain of nested callbacks, where each stage starts when the
 * previous animation or wait completes.
 */
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;

public class PopinBanja : CustomComponent
{
	public Vector3 MoveInOffset;
	public Transform TargetOffsetOverride;
	
	public CurveAndDuration MoveIn;
	public float Wait;
	public CurveAndDuration MoveOut;

	public Animator BanjaAnimator;
	public string MoveInTrigger;
	public string WaitTrigger;
	public string MoveOutTrigger;

	public UnityEvent OnMoveInStarted;
	public UnityEvent OnMoveInFinished;
	public UnityEvent OnMoveOutStarted;
	public UnityEvent OnMoveOutFinished;

	/// <summary>
	/// Blocks a second Popin call while a sequence runs. The sequence ends by destroying the
	/// object, so this guard is the only thing keeping a running sequence unique.
	/// </summary>
	private bool popinInProgress;

	public void Popin()
	{
		if (popinInProgress)
		{
			return;
		}
		popinInProgress = true;

		if (TargetOffsetOverride != null)
		{
			// Only x is overridden, so the object slides horizontally to line up with the override
			// target. y and z keep the inspector values. The change is written into MoveInOffset
			// itself and is reused by the move-out.
			MoveInOffset.x = TargetOffsetOverride.position.x - transform.position.x;
		}
		
		if (OnMoveInStarted != null)
		{
			OnMoveInStarted.Invoke();
		}
		
		if (!MoveInTrigger.IsEmpty())
		{
			BanjaAnimator.SetTrigger(MoveInTrigger);
		}

		StartCoroutine(transform.AnimateLocalPosition(transform.localPosition + MoveInOffset, MoveIn, delegate() {
			
			if (OnMoveInFinished != null)
			{
				OnMoveInFinished.Invoke();
			}
			
			if (!WaitTrigger.IsEmpty())
			{
				BanjaAnimator.SetTrigger(WaitTrigger);
			}

			CallAfter(Wait, delegate() {

				if (!MoveOutTrigger.IsEmpty())
				{
					BanjaAnimator.SetTrigger(MoveOutTrigger);
				}
				
				if (OnMoveOutStarted != null)
				{
					OnMoveOutStarted.Invoke();
				}
				
				// Subtracting the same MoveInOffset returns the object to its local position from
				// before the move-in.
				StartCoroutine(transform.AnimateLocalPosition(transform.localPosition - MoveInOffset, MoveOut, delegate() {
					
					if (OnMoveOutFinished != null)
					{
						OnMoveOutFinished.Invoke();
					}

					popinInProgress = false;
					Destroy(gameObject);
				}));				
			});		
		}));
	}
}
