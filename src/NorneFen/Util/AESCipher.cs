using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace NorneFen.Util
{
	/// <summary>
	/// AES-256 (CBC) for text: the key is the SHA-256 of the key text; the cipher text is base64 of
	/// a random IV followed by the encrypted UTF-8 bytes.
	/// </summary>
	public class AESCipher
	{
		const string defaultKey = "NorneFen";

		private byte[] mKey;

		public AESCipher() : this(defaultKey)
		{
		}

		public AESCipher(string key)
		{
			using(SHA256 sha = SHA256.Create())
			{
				mKey = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
			}
		}

		public string Encrypt(string plainText)
		{
			using(Aes aes = Aes.Create())
			{
				aes.Key = mKey;
				aes.GenerateIV();
				using(MemoryStream stream = new MemoryStream())
				{
					stream.Write(aes.IV, 0, aes.IV.Length);
					using(CryptoStream crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						byte[] plain = Encoding.UTF8.GetBytes(plainText);
						crypto.Write(plain, 0, plain.Length);
					}
					return Convert.ToBase64String(stream.ToArray());
				}
			}
		}

		/// <summary>
		/// Throws on text that is not base64 or was not encrypted with this key.
		/// </summary>
		public string Decrypt(string cipherText)
		{
			byte[] data = Convert.FromBase64String(cipherText);
			using(Aes aes = Aes.Create())
			{
				aes.Key = mKey;
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy(data, iv, iv.Length);
				aes.IV = iv;
				using(ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
					return Encoding.UTF8.GetString(plain);
				}
			}
		}
	}
}
