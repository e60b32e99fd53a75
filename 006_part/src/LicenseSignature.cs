/*
 * Checks license text against an RSA signature made with SHA-256, using a public key built into
 * the code, and converts between bytes and base64 text that has no trailing padding. Verify
 * decodes its signature with the same unpadded decoder that builds the key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

internal static class LicenseSignature
{
	private static RSAParameters PublicKey
	{
		get
		{
			return new RSAParameters
			{
				Modulus = DecodeUnpaddedBase64(""),
				Exponent = DecodeUnpaddedBase64("AQAB")
			};
		}
	}

	public static bool Verify(string data, string signature)
	{
		using (RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider())
		{
			rSACryptoServiceProvider.ImportParameters(PublicKey);
			return rSACryptoServiceProvider.VerifyData(Encoding.UTF8.GetBytes(data), "SHA256", DecodeUnpaddedBase64(signature));
		}
	}

	public static string EncodeUnpaddedBase64(byte[] bytes)
	{
		return Convert.ToBase64String(bytes).TrimEnd('=');
	}

	public static byte[] DecodeUnpaddedBase64(string text)
	{
		// Null or empty input returns an empty array rather than throwing.
		if (string.IsNullOrEmpty(text))
		{
			return new byte[0];
		}
		if (text.Length % 4 != 0)
		{
			// Restores the padding that was removed; for example, 6 characters give 6 % 4 = 2, so
			// two '=' are appended to make 8.
			int num = 4 - text.Length % 4;
			text += new string('=', num);
		}
		return Convert.FromBase64String(text);
	}
}
