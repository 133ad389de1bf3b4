using System;
using System.Security.Cryptography;
using System.Text;
using FullSerializer;

namespace Assets.Scripts.NetworkClasses
{
    public static class Security
    {
        // The public key (RSA, XML form) that checks the profile data signature. The game's key is not part of
        // this tree and none is made: without it no signature verifies.
        private const string ProfileSignaturePublicKey = "";

        public static string digestBytes(byte[] data)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return ToHex(sha1.ComputeHash(data));
            }
        }

        public static string digestString(string data)
        {
            return digestBytes(Encoding.UTF8.GetBytes(data));
        }

        public static int getHashSum(string hash)
        {
            int sum = 0;
            for (int i = 0; i + 1 < hash.Length; i += 2)
            {
                sum += Convert.ToInt32(hash.Substring(i, 2), 16);
            }
            return sum;
        }

        public static string Base64Encode(string plainText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
        }

        public static bool verify(object data, string signature)
        {
            if (string.IsNullOrEmpty(ProfileSignaturePublicKey) || data == null || string.IsNullOrEmpty(signature))
            {
                return false;
            }
            fsData serializedData;
            fsSerializer serializer = new fsSerializer();
            serializer.SpecifyOutputType = false;
            if (serializer.TrySerialize(data, out serializedData).Failed)
            {
                return false;
            }
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.FromXmlString(ProfileSignaturePublicKey);
                    byte[] content = Encoding.UTF8.GetBytes(serializedData.ToString());
                    return rsa.VerifyData(content, Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string ToHex(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                sb.Append(bytes[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
