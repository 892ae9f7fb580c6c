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

		/// <summary>
		/// Collects 30 frame times, then shows their average rate followed by each frame in
		/// milliseconds, and starts over.
		/// </summary>
		private void Update()
		{
			deltaTimes.Add(Time.deltaTime);
			if (deltaTimes.Count == 30)
			{
				float num = 0f;
				foreach (float deltaTime in deltaTimes)
				{
					num += deltaTime;
				}
				num /= (float)deltaTimes.Count;
				// Average of the batch, so one slow frame moves the rate only a little: 29 frames
				// of 0.016 s plus one of 0.05 s average about 0.0171 s, shown as 58 fps.
				int num2 = Mathf.RoundToInt(1f / num);
				List<string> list = new List<string>();
				list.Add(num2 + " fps");
				list.Add("---");
				foreach (float deltaTime2 in deltaTimes)
				{
					list.Add(Mathf.RoundToInt(deltaTime2 * 1000f) + " ms");
				}
				Text.text = string.Join("\n", list.ToArray());
				deltaTimes.Clear();
			}
		}
	}
}
