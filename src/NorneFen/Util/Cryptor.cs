using System;

namespace NorneFen.Util
{
	/// <summary>
	/// Encrypts text by EncryptionType with the given key: None leaves the text as it is, AES uses
	/// AESCipher. No Blowfish cipher is at hand, so BlowFish throws.
	/// </summary>
	public static class Cryptor
	{
		public static string Encrypt(EncryptionType type, string plainText, string key)
		{
			switch(type)
			{
			case EncryptionType.None:	return plainText;
			case EncryptionType.AES:	return new AESCipher(key).Encrypt(plainText);
			}
			throw new NotSupportedException("Cryptor.Encrypt() : no cipher for '" + type + "'");
		}

		public static string Decrypt(EncryptionType type, string cipherText, string key)
		{
			switch(type)
			{
			case EncryptionType.None:	return cipherText;
			case EncryptionType.AES:	return new AESCipher(key).Decrypt(cipherText);
			}
			throw new NotSupportedException("Cryptor.Decrypt() : no cipher for '" + type + "'");
		}
	}
}
