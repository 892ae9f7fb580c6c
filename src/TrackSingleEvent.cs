/*
 * Forwards an event name to AnalyticsTracker.TrackEvent, skipping null or empty names.
 */
using UnityEngine;
using Elnetec;

public class TrackSingleEvent : MonoBehaviour
{
	public void TrackEvent(string eventName)
	{
		if (!string.IsNullOrEmpty(eventName))
		{
			AnalyticsTracker.TrackEvent(eventName);
		}
	}
}
