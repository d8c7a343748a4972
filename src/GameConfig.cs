using System.Security.Cryptography;

/// <summary>
/// The game's server settings: gameUrl is the base address of the game server (the host sets it
/// from its settings), mStaticKeySrc the shared key that packet signatures include as its MD5.
/// </summary>
public static class GameConfig
{
	public static string gameUrl = string.Empty;

	public static readonly string mStaticKeySrc = "STATIC_KEY_PLACEHOLDER";

	/// <summary>
	/// MD5 of the text's UTF-8 bytes, as lowercase hex.
	/// </summary>
	public static string GetMD5Hash(string input)
	{
		MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] bs = System.Text.Encoding.UTF8.GetBytes(input);
		bs = x.ComputeHash(bs);
		System.Text.StringBuilder s = new System.Text.StringBuilder();
		foreach (byte b in bs)
		{
			s.Append(b.ToString("x2"));
		}

		return s.ToString();
	}
}
