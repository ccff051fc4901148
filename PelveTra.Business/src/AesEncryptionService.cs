using System.Security.Cryptography;
using System.Text;

namespace PelveTra.Utilities
{
    /// <summary>
    /// Encrypts and decrypts the fields that the API exchanges encrypted (policy numbers, document ids,
    /// bank account data). The API stand-in links this file so that both sides use one key and algorithm.
    /// </summary>
    public interface IAesEncryptionService
    {
        string Encrypt(string plainText);

        string Decrypt(string cipherText);
    }

    /// <summary>AES-256-CBC with PKCS7 padding; the cipher text is Base64.</summary>
    public class AesEncryptionService : IAesEncryptionService
    {
        #region Private Members

        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("PelveTra.MobileApp.Encryption"));
        private static readonly byte[] IV = MD5.HashData(Encoding.UTF8.GetBytes("PelveTra.MobileApp.Vector"));

        #endregion

        public string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
                return plainText;
            using Aes aes = Aes.Create();
            aes.Key = Key;
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), IV));
        }

        public string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
                return cipherText;
            using Aes aes = Aes.Create();
            aes.Key = Key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), IV));
        }
    }
}
