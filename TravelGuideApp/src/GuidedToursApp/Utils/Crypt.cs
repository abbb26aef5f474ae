/*
 * Decrypts a hex-encoded string. The hex is turned into bytes, decrypted with AES in ECB mode
 * under a fixed key with PKCS7 padding, and the resulting bytes are read as UTF-8. Null input
 * returns null.
 */
using System;
using System.Security.Cryptography;

namespace GuidedToursApp.Utils
{
	public class Crypt
	{
		public static String Decode(String value)
		{
			if (value == null)
			{
				return null;
			}
			String result = null;
			using (AesManaged aes = new AesManaged())
			{
				aes.Key = HexToBytes("YOUR_HEX_AES_KEY");
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.PKCS7;
				using (ICryptoTransform transform = aes.CreateDecryptor())
				{
					byte[] enc = HexToBytes(value);
					byte[] res = transform.TransformFinalBlock(enc, 0, enc.Length);
					result = System.Text.Encoding.UTF8.GetString(res);
				}
			}

			return result;
		}

		public static byte[] HexToBytes(String hexString)
		{
			if (hexString == null)
			{
				return null;
			}
			// Uses two characters per byte, so 'a5ff' gives two bytes. An odd length drops the
			// last character, and a non-hex pair makes int.Parse throw.
			byte[] arr = new byte[hexString.Length / 2];
			for (int i = 0; i < arr.Length; i++)
			{
				int ind = 2 * i;
				int value = int.Parse(hexString.Substring(ind, 2), System.Globalization.NumberStyles.HexNumber);
				arr[i] = Convert.ToByte(value);
			}
			return arr;
		}
	}

}
