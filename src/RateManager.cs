/*
 * Shows the rate prompt once ever, on a flower reward, but only after a round has been completed
 * in this session.
 */
using UnityEngine;
using ZendaTra;

public class RateManager : MonoBehaviour
{
	public static bool OneRoundCompleted;

	/// <summary>
	/// Stored in PlayerPrefs as 1 or 0. A missing key reads as 0, so it counts as not shown.
	/// </summary>
	public static bool RateAlertWasShown
	{
		get {
			return PlayerPrefs.GetInt("RateAlertWasShown") == 1;
		}
		set {
			PlayerPrefs.SetInt("RateAlertWasShown", value ? 1 : 0);
		}
	}

	public static void OnFlowerRewardReceived()
	{
		if (OneRoundCompleted)
		{
			if (!RateAlertWasShown)
			{
				RateBox.Instance.Show();
				// Set after Show, so the prompt never appears again on later rewards or launches.
				RateAlertWasShown = true;
			}
		}
	}
}
