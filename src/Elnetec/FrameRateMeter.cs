/*
 * Shows the frame rate in a UI text and refreshes it every 30 frames. It prints the rounded
 * average fps, then each frame's time in milliseconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec
{
	public class FrameRateMeter : MonoBehaviour
	{
		public Text Text;

		private List<float> deltaTimes = new List<float>();

		private void Start()
		{
			Text.text = string.Empty;
		}

		private void Update()
		{
			deltaTimes.Add(Time.deltaTime);
			// Example: 30 frames totaling 0.5 s average about 0.0167 s, and 1 / 0.0167 rounds to
			// 60 fps; a 0.0167 s frame prints as 17 ms.
			if (deltaTimes.Count == 30)
			{
				float averageDeltaTime = 0f;
				foreach (float deltaTime in deltaTimes)
				{
					averageDeltaTime += deltaTime;
				}
				averageDeltaTime /= deltaTimes.Count;
				int framesPerSecond = Mathf.RoundToInt(1f / averageDeltaTime);
				List<string> lines = new List<string>();
				lines.Add(framesPerSecond + " fps");
				lines.Add("---");
				foreach (float deltaTime in deltaTimes)
				{
					lines.Add(Mathf.RoundToInt(deltaTime * 1000f) + " ms");
				}
				Text.text = string.Join("\n", lines.ToArray());
				// Clearing the list starts the next 30-frame window; the text holds until that
				// window fills.
				deltaTimes.Clear();
			}
		}
	}
}
