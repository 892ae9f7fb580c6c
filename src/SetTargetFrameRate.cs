/*
 * Sets Application.targetFrameRate to TargetFrameRate on Start.
 */
using UnityEngine;

public class SetTargetFrameRate : MonoBehaviour {
	public int TargetFrameRate = 60;
	public int iPad2TargetFrameRate = 30;
	
	void Start ()
	{
		Application.targetFrameRate = TargetFrameRate;
	}
}
