using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Assets.Scripts
{
	public static partial class LocalSecurity
	{
		public static string Encrypt<T>(string value, string password) where T : SymmetricAlgorithm, new()
		{
			byte[] vectorBytes = Encoding.ASCII.GetBytes(_vector);
			byte[] saltBytes = Encoding.ASCII.GetBytes(_salt);
			byte[] valueBytes = Encoding.UTF8.GetBytes(value);
			byte[] encrypted;
			using (T cipher = new T())
			{
				Rfc2898DeriveBytes passwordBytes = new Rfc2898DeriveBytes(password, saltBytes, _iterations);
				byte[] keyBytes = passwordBytes.GetBytes(_keySize / 8);
				cipher.Mode = CipherMode.CBC;
				using (ICryptoTransform encryptor = cipher.CreateEncryptor(keyBytes, vectorBytes))
				{
					using (MemoryStream to = new MemoryStream())
					{
						using (CryptoStream writer = new CryptoStream(to, encryptor, CryptoStreamMode.Write))
						{
							writer.Write(valueBytes, 0, valueBytes.Length);
							writer.FlushFinalBlock();
							encrypted = to.ToArray();
						}
					}
				}
				cipher.Clear();
			}
			return Convert.ToBase64String(encrypted);
		}

		public static string Decrypt<T>(string value, string password) where T : SymmetricAlgorithm, new()
		{
			byte[] vectorBytes = Encoding.ASCII.GetBytes(_vector);
			byte[] saltBytes = Encoding.ASCII.GetBytes(_salt);
			byte[] valueBytes = Convert.FromBase64String(value);
			string decrypted;
			using (T cipher = new T())
			{
				Rfc2898DeriveBytes passwordBytes = new Rfc2898DeriveBytes(password, saltBytes, _iterations);
				byte[] keyBytes = passwordBytes.GetBytes(_keySize / 8);
				cipher.Mode = CipherMode.CBC;
				using (ICryptoTransform decryptor = cipher.CreateDecryptor(keyBytes, vectorBytes))
				{
					using (MemoryStream from = new MemoryStream(valueBytes))
					{
						using (CryptoStream reader = new CryptoStream(from, decryptor, CryptoStreamMode.Read))
						{
							using (StreamReader text = new StreamReader(reader, Encoding.UTF8))
							{
								decrypted = text.ReadToEnd();
							}
						}
					}
				}
				cipher.Clear();
			}
			return decrypted;
		}
	}
}
