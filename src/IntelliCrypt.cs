/*
 * Encrypts and decrypts strings with AES-256 in CBC mode, keyed by the SHA-256 hash of a fixed key
 * string, and carries the result as Base64 text. crypt draws a fresh IV on each call, encrypts
 * through EncryptStringToBytes_Aes and puts the IV in front of the ciphertext; decrypt splits that
 * IV off, decrypts through DecryptStringFromBytes_Aes and strips the zero padding. While
 * ENCRYPTION_ACTIVE is false, both pass their input back unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class IntelliCrypt
{
	public static bool ENCRYPTION_ACTIVE = true;
	private static string base_key = "<ENCRYPTION_KEY>";

	static IntelliCrypt()
	{
		// Set when the class is first used, so text is left plain while Client.debug is true; the
		// field is public and can still be reassigned later.
		ENCRYPTION_ACTIVE = !Client.debug;
	}

	public static string crypt(string text)
	{
		if (!ENCRYPTION_ACTIVE)
		{
			return text;
		}
		SHA256 sha = new SHA256Managed();
		// The hash is always 32 bytes, which matches the 256-bit KeySize set below.
		byte[] key = sha.ComputeHash(Encoding.UTF8.GetBytes(base_key));
		RijndaelManaged aes = new RijndaelManaged();
		aes.BlockSize = 128;
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.Zeros;
		aes.KeySize = 256;
		aes.GenerateIV();
		aes.Key = key;
		string plainTxt = Encoding.UTF8.GetString(System.Text.Encoding.ASCII.GetBytes(text));
		byte[] cipherText = EncryptStringToBytes_Aes(aes, plainTxt);
		// The output is the 16-byte IV followed by the ciphertext; 5 ASCII characters pad to one
		// 16-byte block, which gives 32 bytes and a 44-character Base64 string.
		byte[] ivAndCipherText = new byte[aes.IV.LongLength + cipherText.LongLength];
		Array.Copy(aes.IV, 0L, ivAndCipherText, 0L, aes.IV.LongLength);
		Array.Copy(cipherText, 0L, ivAndCipherText, aes.IV.LongLength, cipherText.LongLength);
		return Convert.ToBase64String(ivAndCipherText);
	}

	public static string decrypt(string cripted)
	{
		if (!ENCRYPTION_ACTIVE)
		{
			return cripted;
		}
		SHA256 sha = new SHA256Managed();
		byte[] key = sha.ComputeHash(Encoding.UTF8.GetBytes(base_key));
		RijndaelManaged rijndaelManaged = new RijndaelManaged();
		rijndaelManaged.BlockSize = 128;
		rijndaelManaged.Mode = CipherMode.CBC;
		rijndaelManaged.Padding = PaddingMode.Zeros;
		rijndaelManaged.KeySize = 256;
		// The generated IV is used only for its length (16 bytes for a 128-bit block); the real IV
		// comes from the input, and input shorter than that makes the next allocation throw.
		rijndaelManaged.GenerateIV();
		rijndaelManaged.Key = key;
		long ivLength = rijndaelManaged.IV.LongLength;
		byte[] ivAndCipherText = Convert.FromBase64String(cripted);
		byte[] iv = new byte[ivLength];
		byte[] cipherText = new byte[ivAndCipherText.LongLength - ivLength];
		Array.Copy(ivAndCipherText, 0L, iv, 0L, ivLength);
		Array.Copy(ivAndCipherText, ivLength, cipherText, 0L, ivAndCipherText.LongLength - ivLength);
		rijndaelManaged.IV = iv;
		string plainText = DecryptStringFromBytes_Aes(rijndaelManaged, cipherText);
		// Zero padding leaves trailing NUL characters after decryption, so they are trimmed;
		// plaintext that itself ends in NULs loses them too.
		return plainText.Trim('\0');
	}

	public static byte[] EncryptStringToBytes_Aes(RijndaelManaged aesAlg, string plainText)
	{
		ICryptoTransform cryptoTransform = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
		byte[] result;
		using (MemoryStream memoryStream = new MemoryStream())
		{
			using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
			{
				using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
				{
					streamWriter.Write(plainText);
				}
				// Disposing the writer closes the CryptoStream, which writes the final padded
				// block, so the array is read only after that.
				result = memoryStream.ToArray();
			}
		}
		return result;
	}

	public static string DecryptStringFromBytes_Aes(RijndaelManaged aesAlg, byte[] cipherText)
	{
		string result = null;
		ICryptoTransform cryptoTransform = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
		using (MemoryStream memoryStream = new MemoryStream(cipherText))
		{
			using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read))
			{
				using (StreamReader streamReader = new StreamReader(cryptoStream))
				{
					result = streamReader.ReadToEnd();
				}
			}
		}
		return result;
	}
}
