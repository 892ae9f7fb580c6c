/*
 * String and byte helpers: blank-aware comparison, UTF-8 and Base64 conversion, Rijndael
 * encryption with a 128-bit block (the AES layout) using a caller-supplied key and IV, and a
 * filename-friendly Base64 variant. RoughlyEquals builds on IsEmpty and TrimAndLower, Decrypt
 * reads its output through ReadAllBytes, and the two FilenameEncoding overloads chain string to
 * bytes to text.
 */
using System;
using System.IO;

namespace Elnetec.Utilities
{
    public static class StringExtensions
    {
        public static bool IsEmpty(this string input)
        {
            // Null and whitespace-only strings both count as empty.
            return input == null || input.Trim() == string.Empty;
        }

        public static string TrimAndLower(this string input)
        {
            if (input == null)
            {
                // Fails fast on null; RoughlyEquals avoids this by checking emptiness first.
                throw new ArgumentNullException("input");
            }

            return input.Trim().ToLower();
        }

        public static bool RoughlyEquals(this string me, string other)
        {
            var meIsEmpty = me.IsEmpty();
            var otherIsEmpty = other.IsEmpty();

            // Two empty strings rougly equal
            if (meIsEmpty && otherIsEmpty)
            {
                return true;
            }

            // One but not both empty strings => not equal
            if (meIsEmpty ^ otherIsEmpty)
            {
                return false;
            }

            // Reached only with two non-blank strings, so TrimAndLower never sees null: " EN "
            // matches "en".
            return me.TrimAndLower().Equals(other.TrimAndLower());
        }


        public static byte[] EncodeUTF8(this string input)
        {
            return System.Text.Encoding.UTF8.GetBytes(input);
        }

        public static string DecodeUTF8(this byte[] input)
        {
            return System.Text.Encoding.UTF8.GetString(input);
        }

        public static string EncodeBase64(this byte[] input)
        {
            return Convert.ToBase64String(input);
        }

        public static byte[] DecodeBase64(this string input)
        {
            return Convert.FromBase64String(input);
        }

        public static byte[] Encrypt(this byte[] plaintext, byte[] key, byte[] iv)
        {
            using (var rijndael = System.Security.Cryptography.Rijndael.Create())
            {
                rijndael.BlockSize = 128;
                rijndael.KeySize = 256;
                rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
                // Output length is padded up to the next multiple of 16 bytes, always adding at
                // least one byte: 20 bytes encrypt to 32, 16 bytes to 32.
                rijndael.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                // The IV must be 16 bytes to match the block size.
                rijndael.Key = key;
                rijndael.IV = iv;

                using (var ms = new MemoryStream())
                {
                    using (var cryptoStream = new System.Security.Cryptography.CryptoStream(
                               ms, rijndael.CreateEncryptor(),
                               System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        using (var writer = new BinaryWriter(cryptoStream))
                        {
                            // BinaryWriter writes the raw bytes with no length prefix, so the
                            // ciphertext holds only the plaintext.
                            writer.Write(plaintext);
                        }
                    }

                    // Read only after the CryptoStream is disposed, which flushes the final padded
                    // block; a MemoryStream still allows ToArray after it is closed.
                    return ms.ToArray();
                }
            }
        }

        public static byte[] Decrypt(this byte[] ciphertext, byte[] key, byte[] iv)
        {
            using (var rijndael = System.Security.Cryptography.Rijndael.Create())
            {
                rijndael.BlockSize = 128;
                rijndael.KeySize = 256;
                rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
                rijndael.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                rijndael.Key = key;
                rijndael.IV = iv;

                using (var ms = new MemoryStream(ciphertext))
                {
                    using (var cryptoStream = new System.Security.Cryptography.CryptoStream(
                               ms, rijndael.CreateDecryptor(),
                               System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        using (var reader = new BinaryReader(cryptoStream))
                        {
                            // A wrong key or IV usually fails here with a CryptographicException
                            // for bad padding.
                            return reader.ReadAllBytes();
                        }
                    }
                }
            }
        }

        public static byte[] ReadAllBytes(this BinaryReader reader)
        {
            using (var ms = new MemoryStream())
            {
                var buffer = new byte[4096];
                int bytes;

                // Reads in 4096-byte chunks until Read returns 0 at the end of the stream.
                while ((bytes = reader.Read(buffer, 0, buffer.Length)) != 0)
                {
                    ms.Write(buffer, 0, bytes);
                }

                return ms.ToArray();
            }
        }

        public static string FilenameEncoding(this string input)
        {
            return FilenameEncoding(System.Text.Encoding.UTF8.GetBytes(input));
        }

        public static string FilenameEncoding(this byte[] input)
        {
            // Base64 can contain '/', a path separator, so it becomes '%'; '+' and '=' stay. Bytes
            // FF FF FF give "////" and so "%%%%".
            return Convert.ToBase64String(input).Replace('/', '%');
        }
    }
}
