using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES with a fixed key and IV, so the same text always gives the same Base64 string
/// (encrypted PlayerPrefs keys are looked up again).
/// </summary>
public class AESKrypto
{
	const string PASSPHRASE = "paint the town, keep the coins";

	static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes(PASSPHRASE));
	static readonly byte[] iv = MD5.HashData(Encoding.UTF8.GetBytes(PASSPHRASE));

	public string Encrypt(string text)
	{
		using (Aes aes = Create()) {
			byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
			return Convert.ToBase64String(aes.EncryptCbc(plain, iv));
		}
	}

	/// <summary>
	/// Text that is not one of ours (e.g. the empty string of a missing key) decrypts to "".
	/// </summary>
	public string Decrypt(string text)
	{
		if (string.IsNullOrEmpty(text))
			return string.Empty;

		try {
			using (Aes aes = Create()) {
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), iv));
			}
		}
		catch (FormatException) {
			return string.Empty;
		}
		catch (CryptographicException) {
			return string.Empty;
		}
	}

	static Aes Create()
	{
		Aes aes = Aes.Create();
		aes.Key = key;
		return aes;
	}
}
