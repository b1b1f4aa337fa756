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
		ENCRYPTION_ACTIVE = !Client.debug;
	}

	public static string crypt(string text)
	{
		if (!ENCRYPTION_ACTIVE)
		{
			return text;
		}
		SHA256 sha = new SHA256Managed();
		byte[] key = sha.ComputeHash(Encoding.UTF8.GetBytes(base_key));
		RijndaelManaged aes = new RijndaelManaged();
		aes.BlockSize = 128;
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.Zeros;
		aes.KeySize = 256;
		aes.GenerateIV();
		aes.Key = key;
		string plainTxt = Encoding.UTF8.GetString(System.Text.Encoding.ASCII.GetBytes(text));
		byte[] value = EncryptStringToBytes_Aes(aes, plainTxt);
		byte[] array = new byte[aes.IV.LongLength + value.LongLength];
		Array.Copy(aes.IV, 0L, array, 0L, aes.IV.LongLength);
		Array.Copy(value, 0L, array, aes.IV.LongLength, value.LongLength);
		return Convert.ToBase64String(array);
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
		rijndaelManaged.GenerateIV();
		rijndaelManaged.Key = key;
		long longLength = rijndaelManaged.IV.LongLength;
		byte[] array = Convert.FromBase64String(cripted);
		byte[] array2 = new byte[longLength];
		byte[] array3 = new byte[array.LongLength - longLength];
		Array.Copy(array, 0L, array2, 0L, longLength);
		Array.Copy(array, longLength, array3, 0L, array.LongLength - longLength);
		rijndaelManaged.IV = array2;
		string text = DecryptStringFromBytes_Aes(rijndaelManaged, array3);
		return text.Trim(new char[1]);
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
