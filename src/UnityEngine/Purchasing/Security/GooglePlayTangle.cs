/*
 * Follows the same pattern as AppleTangle with its own byte table and parameters. IsPopulated is
 * true, so every call to Data returns the helper's output for them.
 */
using UnityEngine;
using System;

namespace UnityEngine.Purchasing.Security {
	public class GooglePlayTangle
	{
		private static byte[] data = Convert.FromBase64String("dMZFZnRJQk1uwgzCs0lFRUVBREct72nIptPTEcVh91xyNiberXfpQdhWRwbUC6p5baDV5uXGQodkKBie5EEbxy2h4L2oJdc9NvPXHbdziE/9UQv9l6Ynuh7KMznCeYBQFrdEfDLHqZ1lIeQaA/axC4/+8AkIsRRbciTmdx6/F1dLR5sFZISoJfdrBf75A+t+UbabZfK18CDBOrtMB8KuU/QNre3mKWzBXx9282lhI9EbgclQxkVLRHTGRU5GxkVFRPFDCBbYYw236dun8itdlZ1VDKCUdK+Zv7nVs3YaMi8yLHgzYmYn5HQE+L6D+VOns1X7wqzt1lS6uU4P+nn5ClUGymCZAEHwOlHLqC4gqVghN0e3Uv9pNbraIXXXUHZB6UZHRURF");
		private static int[] order = new int[] { 0,7,10,11,10,8,11,9,12,9,13,13,13,13,14 };
		private static int key = 68;

		public static readonly bool IsPopulated = true;

		public static byte[] Data() {
			if (IsPopulated == false)
				return null;
			// The result is computed again on each call.
			return Obfuscator.DeObfuscate(data, order, key);
		}
	}
}
