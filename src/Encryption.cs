using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The save format's own encoding: saves and wealth records may be stored encrypted (AES, marked
/// with a prefix) or plain, and are read back either way, also from base64 as sent to the server.
/// The key comes from the GAME_SAVE_KEY setting, or else is derived from this machine.
/// </summary>
public static class Encryption
{
	private const string Prefix = "#AES1#";
	private static byte[] key;

	private static byte[] Key
	{
		get
		{
			if (key == null)
			{
				string secret = Environment.GetEnvironmentVariable("GAME_SAVE_KEY");
				if (string.IsNullOrEmpty(secret))
				{
					secret = "save:" + Environment.MachineName + ":" + Environment.UserName;
				}
				key = Hash(secret);
			}
			return key;
		}
	}

	public static string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key;
			aes.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
			byte[] cipher;
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
			}
			byte[] result = new byte[aes.IV.Length + cipher.Length];
			Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
			Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
			return Prefix + Convert.ToBase64String(result);
		}
	}

	/// <summary>
	/// True for plain JSON text (what a save or record is before encryption), with or without the
	/// saves' "/*json*/" mark.
	/// </summary>
	public static bool IsDecrypted(string text)
	{
		if (string.IsNullOrEmpty(text)) return false;
		string trimmed = text.TrimStart();
		return trimmed.StartsWith("/*json*/") || trimmed.StartsWith("{") || trimmed.StartsWith("[");
	}

	/// <summary>
	/// Plain JSON from plain, encrypted or base64 text; null for no text. Text that is none of these
	/// (or encrypted with another key) throws FormatException.
	/// </summary>
	public static string AutoDecryptJson(string text)
	{
		if (string.IsNullOrEmpty(text)) return null;
		if (IsDecrypted(text)) return text;
		if (text.StartsWith(Prefix)) return Decrypt(text.Substring(Prefix.Length));
		string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(text.Trim()));
		if (IsDecrypted(decoded) || decoded.StartsWith(Prefix)) return AutoDecryptJson(decoded);
		throw new FormatException("Not a save text");
	}

	public static string AutoDecryptJson(byte[] data)
	{
		if (data == null || data.Length == 0) return null;
		return AutoDecryptJson(Encoding.UTF8.GetString(data).TrimStart('\uFEFF'));
	}

	private static string Decrypt(string base64)
	{
		byte[] data = Convert.FromBase64String(base64);
		try
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Key;
				byte[] iv = new byte[aes.BlockSize / 8];
				if (data.Length <= iv.Length) throw new FormatException("Encrypted text too short");
				Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
				aes.IV = iv;
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
					return Encoding.UTF8.GetString(plain);
				}
			}
		}
		catch (CryptographicException e)
		{
			throw new FormatException("Cannot decrypt: " + e.Message);
		}
	}

	public static byte[] Hash(string text)
	{
		using (SHA256 sha = SHA256.Create())
		{
			return sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
		}
	}

	/// <summary>
	/// Hex form of Hash, the same for the same text on every machine.
	/// </summary>
	public static string HashString(string text)
	{
		StringBuilder sb = new StringBuilder(64);
		foreach (byte b in Hash(text))
		{
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}

	/// <summary>
	/// The first four bytes of Hash as an int; never int.MinValue, so Mathf.Abs of it is safe.
	/// </summary>
	public static int HashInt(string text)
	{
		byte[] hash = Hash(text);
		int result = (hash[0] << 24) | (hash[1] << 16) | (hash[2] << 8) | hash[3];
		return result == int.MinValue ? 0 : result;
	}
}
