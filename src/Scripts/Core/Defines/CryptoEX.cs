using System;
using System.Security.Cryptography;
using System.Text;

namespace SysaTix.Core.Defines
{
    /// <summary>
    /// String encryption (login info), the mobile pack password and the hash check of .smd/.ctd files
    /// </summary>
    public static class CryptoEX
    {
        /// <summary>
        /// Password of the AES Crypt wrapping of .mpack files
        /// </summary>
        public static readonly string CryptoKey = "SysaTix.MobilePack";

        private static readonly byte[] stringKey = SHA256.HashData(Encoding.UTF8.GetBytes("SysaTix.LoginInfo"));

        /// <summary>
        /// AES-256-CBC with a random IV; Base64 of IV + cipher text
        /// </summary>
        public static string AESEncrypt256(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = stringKey;
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);

                byte[] result = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string AESDecrypt256(string cipherText)
        {
            byte[] bytes = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = stringKey;
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(bytes, 16, bytes.Length - 16), new ReadOnlySpan<byte>(bytes, 0, 16));
                return Encoding.UTF8.GetString(plain);
            }
        }

        /// <summary>
        /// Hashed file: int32 0, MD5 of the payload (16 bytes), payload.
        /// On success body is the 4-byte prefix followed by the payload; otherwise body is the input unchanged.
        /// </summary>
        public static bool CheckMD5ofSMDorCTD(byte[] fileBytes, out byte[] body)
        {
            body = fileBytes;
            if (fileBytes == null || fileBytes.Length < 20)
                return false;

            byte[] hash = MD5.HashData(new ReadOnlySpan<byte>(fileBytes, 20, fileBytes.Length - 20));
            if (!new ReadOnlySpan<byte>(fileBytes, 4, 16).SequenceEqual(hash))
                return false;

            body = new byte[fileBytes.Length - 16];
            Buffer.BlockCopy(fileBytes, 0, body, 0, 4);
            Buffer.BlockCopy(fileBytes, 20, body, 4, fileBytes.Length - 20);
            return true;
        }
    }
}
