/*
 * Keeps local purchase flags in PlayerPrefs. StorePurchase encrypts a string made from a constant
 * key, the purchase name and the device identifier, using a fresh random IV. It saves the
 * ciphertext and the IV as Base64 under two keys per purchase. CheckPurchase decrypts the stored
 * value and compares it with the same string rebuilt now, and ForgetPurchase deletes both entries.
 */
using System;
using System.Security.Cryptography;
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec
{
	public class IAPValidator
	{
		private const string key = "PLACEHOLDER_KEY_0123456789ABCDEF";

		private static string ClearText(string purchase)
		{
			// The device identifier is part of the expected text, so a value stored on a device
			// with a different identifier won't match.
			return string.Format("{0}-{1}-{2}", key, purchase, SystemInfo.deviceUniqueIdentifier);
		}

		private static string TextKeyForPurchase(string purchase)
		{
			return "Purchase-" + purchase + "-text";
		}

		private static string IVKeyForPurchase(string purchase)
		{
			return "Purchase-" + purchase + "-iv";
		}

		public static void ForgetPurchase(string purchase)
		{
			string key = TextKeyForPurchase(purchase);
			string key2 = IVKeyForPurchase(purchase);
			PlayerPrefs.DeleteKey(key);
			PlayerPrefs.DeleteKey(key2);
		}

		public static void StorePurchase(string purchase)
		{
			string key = TextKeyForPurchase(purchase);
			string key2 = IVKeyForPurchase(purchase);
			RNGCryptoServiceProvider rNGCryptoServiceProvider = new RNGCryptoServiceProvider();
			// Each store draws 16 new random bytes as the IV, so the saved ciphertext changes each
			// time even for the same purchase.
			byte[] array = new byte[16];
			rNGCryptoServiceProvider.GetBytes(array);
			string text = ClearText(purchase);
			byte[] value = text.EncodeUTF8().Encrypt(IAPValidator.key.EncodeUTF8(), array);
			PlayerPrefs.SetString(key, value.EncodeBase64());
			PlayerPrefs.SetString(key2, array.EncodeBase64());
		}

		public static bool CheckPurchase(string purchase)
		{
			string key = TextKeyForPurchase(purchase);
			string key2 = IVKeyForPurchase(purchase);
			// Both entries are needed; if either is missing, the purchase counts as not made.
			if (!PlayerPrefs.HasKey(key) || !PlayerPrefs.HasKey(key2))
			{
				return false;
			}
			try
			{
				byte[] iv = PlayerPrefs.GetString(key2).DecodeBase64();
				string storedText = PlayerPrefs.GetString(key);
				string text = storedText.DecodeBase64().Decrypt(IAPValidator.key.EncodeUTF8(), iv).DecodeUTF8();
				return text == ClearText(purchase);
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
