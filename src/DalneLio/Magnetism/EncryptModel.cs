/*
 * Encrypts and decrypts strings with DES. Encrypt turns UTF-16 text into Base64 ciphertext, and
 * Decrypt reverses that, with the bytes of encryptKey used as both key and IV.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace DalneLio.Magnetism {
	public class EncryptModel {
		/// <summary>
		/// Encoding.Unicode gives two bytes per character and DES takes an 8-byte key and IV, so
		/// this string has to stay four characters long.
		/// </summary>
		private static string encryptKey = "XXXX";

		public static string Encrypt(string str)
		{
			DESCryptoServiceProvider serviceProvider = new DESCryptoServiceProvider();
			byte[] key = Encoding.Unicode.GetBytes(encryptKey);

			byte[] data = Encoding.Unicode.GetBytes(str);
			MemoryStream ms = new MemoryStream();
			CryptoStream cStream = new CryptoStream(ms,serviceProvider.CreateEncryptor(key, key),CryptoStreamMode.Write);
			cStream.Write(data, 0, data.Length);
			cStream.FlushFinalBlock();
			return Convert.ToBase64String(ms.ToArray());
		}

		public static string Decrypt(string str)
		{
			DESCryptoServiceProvider serviceProvider = new DESCryptoServiceProvider();
			byte[] key = Encoding.Unicode.GetBytes(encryptKey);

			// Input must be the Base64 output of Encrypt; other text makes FromBase64String or the
			// final padding check in FlushFinalBlock throw.
			byte[] data = Convert.FromBase64String(str);
			MemoryStream ms = new MemoryStream();
			CryptoStream cStream = new CryptoStream(ms, serviceProvider.CreateDecryptor(key, key), CryptoStreamMode.Write);
			cStream.Write(data, 0, data.Length);
			cStream.FlushFinalBlock();
			return Encoding.Unicode.GetString(ms.ToArray());
		}
	}
}
