/*
 * IsPopulated is false, so Data returns null on every call before the helper is reached, and the
 * other fields are never read.
 */
using UnityEngine;
using System;

namespace UnityEngine.Purchasing.Security {
	public class UnityChannelTangle
	{
		private static byte[] data = Convert.FromBase64String("");
		private static int[] order = new int[] { };
		private static int key = 0;

		public static readonly bool IsPopulated = false;

		public static byte[] Data() {
			if (IsPopulated == false)
				return null;
			return Obfuscator.DeObfuscate(data, order, key);
		}
	}
}
