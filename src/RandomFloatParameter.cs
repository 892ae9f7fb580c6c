/*
 * Sets a random float Animator parameter when a state is entered, at most once per MinimumDelay
 * seconds.
 */
using UnityEngine;

public class RandomFloatParameter : StateMachineBehaviour
{
	public string ParameterName = "idleIndex";
	public float Min;
	public float Max = 10F;

	public float MinimumDelay = 5F;
	/// <summary>
	/// Starting at -10 lets the first entry set the parameter when MinimumDelay is 5: at time 0, 0
	/// - (-10) = 10, which is at least 5.
	/// </summary>
	private float lastUpdated = -10F;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if ( (Time.time - lastUpdated) >= MinimumDelay)
		{
			lastUpdated = Time.time;
			SetParameter(animator);
		}
	}

	private void SetParameter(Animator animator)
	{
		// Random.Range with floats picks a value between Min and Max.
		animator.SetFloat(ParameterName, Random.Range(Min, Max));
	}
}
