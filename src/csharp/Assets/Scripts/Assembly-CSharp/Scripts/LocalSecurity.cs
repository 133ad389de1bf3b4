/*
 * String encryption helpers that pass AesManaged as the algorithm type to the generic Encrypt and
 * Decrypt overloads, along with the given password.
 */
using System.Security.Cryptography;

namespace Assets.Scripts
{
	public static partial class LocalSecurity
	{
		private static int _iterations = 2;
		private static int _keySize = 256;
		private static string _salt = "SALT_PLACEHOLDER";
		private static string _vector = "IV_PLACEHOLDER__";

		public static string Encrypt(string value, string password)
		{
			return Encrypt<AesManaged>(value, password);
		}

		public static string Decrypt(string value, string password)
		{
			return Decrypt<AesManaged>(value, password);
		}
	}
}
