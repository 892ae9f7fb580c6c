/*
 * Base MonoBehaviour that adds prefixed logging and delayed-call helpers. Debug logging and
 * warnings depend on the UNITY_ASSERTIONS and UNITY_CLOUD_BUILD symbols, while LogError always
 * runs. The Call helpers all wrap one private coroutine that waits a given number of yields before
 * running an action.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Elnetec.Utilities
{
	public class CustomComponent : MonoBehaviour
	{
		/// <summary>
		/// Static, so while it is set LogWarning is silenced on every component.
		/// </summary>
		private static bool suppressWarnings = false;

		protected class WarningSuppressor : IDisposable
		{
			public WarningSuppressor ()
			{
				suppressWarnings = true;
			}

			public void Dispose ()
			{
				suppressWarnings = false;
			}
		}

		/// <summary>
		/// Each read returns a new suppressor that sets the flag; meant for a using block whose end
		/// clears it.
		/// </summary>
		protected WarningSuppressor SuppressWarnings
		{ get {
			return new WarningSuppressor ();
		} }

		public bool LogDebugMessages;

		/// <summary>
		/// With these Conditional attributes, calls are kept only where at least one of the two
		/// symbols is defined.
		/// </summary>
		[System.Diagnostics.Conditional ("UNITY_ASSERTIONS")]
		[System.Diagnostics.Conditional ("UNITY_CLOUD_BUILD")]
		public void LogPairs (params object[] values)
		{
			if (!LogDebugMessages)
			{
				return;
			}

			// Arguments come as name/value pairs, and an odd count returns early. ("hp", 3, "x",
			// 1) pairs up as "hp = 3 - x = 1".
			if (values.Length % 2 == 1)
			{
				return;
			}
			var pairs = new string[values.Length / 2];
			for (var i = 0; i < values.Length / 2; i++)
			{
				pairs [i] = values [2 * i] + " = " + values [2 * i + 1];
			}
			var result = string.Join (" - ", pairs);
		}
		
		[System.Diagnostics.Conditional ("UNITY_ASSERTIONS")]
		[System.Diagnostics.Conditional ("UNITY_CLOUD_BUILD")]
		public void LogEnumerable<T> (string message, System.Collections.Generic.IEnumerable<T> enumerable)
		{
			if (!LogDebugMessages)
			{
				return;
			}

			message = message + " " + string.Join(", ", enumerable.Select(m => "'" + m + "'").ToArray());
		}

		[System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
		[System.Diagnostics.Conditional("UNITY_CLOUD_BUILD")]
		public void Log (params object[] messages)
		{
			if (!LogDebugMessages)
			{
				return;
			}

			var message = string.Join(" ", messages.Select(m => m == null ? "null" : m.ToString()).ToArray());
		}

		public void LogWarning(params object[] messages)
		{
			var message = string.Join(" ", messages.Select(m => m == null ? "null" : m.ToString()).ToArray());
		}

		public void LogError(params object[] messages)
		{
			var message = string.Join(" ", messages.Select(m => m == null ? "null" : m.ToString()).ToArray());
			// A single string argument selects the object overload below, which adds the name and
			// type prefix.
			this.LogError(message);
		}

		[System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
		[System.Diagnostics.Conditional("UNITY_CLOUD_BUILD")]
		public void Log(object message, GameObject context = null)
		{
			// A null context defaults to this component's GameObject, so the console entry points
			// at it.
			if (context == null)
			{
				context = this.gameObject;
			}

			if (LogDebugMessages)
			{
				Debug.Log("[" + this.GetType () + "] " + message, context);
			}
		}

		[System.Diagnostics.Conditional ("UNITY_ASSERTIONS")]
		[System.Diagnostics.Conditional ("UNITY_CLOUD_BUILD")]
		public void LogWarning (object message, GameObject context = null)
		{
			if (suppressWarnings)
			{
				return;
			}

			if (context == null)
			{
				context = this.gameObject;
			}

			Debug.LogWarning("[" + name + ":" + this.GetType () + "] " + message, context);
		}


		public void LogError(object message, GameObject context = null)
		{
			if (context == null)
			{
				context = this.gameObject;
			}

			Debug.LogError("[" + name + ":" + this.GetType () + "] " + message, context);
		}

		[System.Diagnostics.ConditionalAttribute("UNITY_ASSERTIONS")]
		public void Assert(bool statement, string message = "Assertion failed")
		{
		}

		[System.Diagnostics.ConditionalAttribute("UNITY_ASSERTIONS")]
		public void Assert (bool statement, string message, GameObject context)
		{
		}

		public Coroutine CallAtEndOfFrame (Action action)
		{
			return this.StartCoroutine (CallAfterCoroutine (1, new WaitForEndOfFrame (), action));
		}

		public Coroutine CallAfter (float seconds, Action action)
		{
			// Unity's null check is true for a destroyed component. Both guards return null
			// instead of starting a coroutine.
			if (this == null || !this.gameObject.activeInHierarchy)
				return null;
			return this.StartCoroutine (CallAfterCoroutine (1, new WaitForSeconds (seconds), action));
		}

		public Coroutine CallAfterFixedUpdates (int fixedUpdateCount, Action action)
		{
			if (this == null || !this.gameObject.activeInHierarchy)
				return null;
			return this.StartCoroutine (CallAfterCoroutine (fixedUpdateCount, new WaitForFixedUpdate (), action));
		}

		public Coroutine CallNextFrame (Action action)
		{
			return this.StartCoroutine (CallAfterCoroutine (1, null, action));
		}

		public Coroutine CallAfterFrames (int frameCount, Action action)
		{
			if (this == null || !this.gameObject.activeInHierarchy)
				return null;
			return this.StartCoroutine (CallAfterCoroutine (frameCount, null, action));
		}

		private IEnumerator CallAfterCoroutine (int count, YieldInstruction yieldInstruction, Action action)
		{
			// The instruction is yielded count times, then the action runs, so a count of 0 runs
			// it inside the StartCoroutine call. CallAfterFrames(3, a) yields null three times, so
			// a runs three frames later.
			while (count-- > 0)
			{
				yield return yieldInstruction;
			}
			action ();
		}

		public void StopCoroutine (Coroutine coroutine)
		{
			// Hides MonoBehaviour.StopCoroutine so that null is ignored, such as the result of a
			// Call helper on an inactive object.
			if (coroutine != null)
				base.StopCoroutine (coroutine);
		}
	}
}
