/*
 * Encrypts a whole stream with a password into one byte layout and decrypts it back. Both
 * directions read the entire input into memory, then DeriveKeys turns the password and a per-file
 * salt into an AES key and an HMAC key. Encrypt writes the header and cipher text, then a MAC over
 * both. Decrypt checks the marker, version and length, recomputes that MAC in fixed time, and only
 * then decrypts.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Crypto
{
    public static class Strings
    {
        /// <summary>
        /// Message thrown when the first three bytes are not the marker.
        /// </summary>
        public const string InvalidHeaderMarker = "Invalid header marker";
    }

    /// <summary>
    /// AES-256 encryption of a stream with a password, in the manner of AES Crypt:
    /// "AES", version 2, reserved 0, salt (16), IV (16), AES-256-CBC cipher text, HMAC-SHA256 of all before it (32).
    /// Keys come from the password by PBKDF2-SHA256.
    /// </summary>
    public static class CryptService
    {
        private const int SaltSize = 16;
        /// <summary>
        /// Marker, version and reserved byte (5), then salt and IV: 3 + 1 + 1 + 16 + 16 = 37, so
        /// cipher text starts at offset 37.
        /// </summary>
        private const int HeaderSize = 5 + SaltSize + 16;
        private const int MacSize = 32;
        /// <summary>
        /// PBKDF2 round count; changing it changes both keys, so files written before would fail
        /// the HMAC check.
        /// </summary>
        private const int Iterations = 10000;

        public static void Encrypt(string password, Stream input, Stream output)
        {
            byte[] plain = ReadAll(input);
            // A fresh salt and IV on each call make the same password and input give different
            // output every time.
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            byte[] iv = RandomNumberGenerator.GetBytes(16);
            byte[] encKey, macKey;
            DeriveKeys(password, salt, out encKey, out macKey);

            byte[] cipher;
            using (Aes aes = Aes.Create())
            {
                aes.Key = encKey;
                // EncryptCbc pads with PKCS7 by default, so 20 plain bytes become 32 and an empty
                // input still gives 16.
                cipher = aes.EncryptCbc(plain, iv);
            }

            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(Encoding.ASCII.GetBytes("AES"));
                ms.WriteByte(2);
                ms.WriteByte(0);
                ms.Write(salt);
                ms.Write(iv);
                ms.Write(cipher);
                // The MAC covers header and cipher text together, so the body is built first and
                // tagged as one span.
                byte[] body = ms.ToArray();
                output.Write(body);
                output.Write(HMACSHA256.HashData(macKey, body));
            }
        }

        public static void Decrypt(string password, Stream input, Stream output, bool skipFileSizeCheck)
        {
            byte[] data = ReadAll(input);
            if (data.Length < 3 || data[0] != 'A' || data[1] != 'E' || data[2] != 'S')
                throw new InvalidDataException(Strings.InvalidHeaderMarker);
            if (data.Length < 4 || data[3] != 2)
                throw new InvalidDataException("Unsupported file version");

            // E.g. a 101-byte file leaves 101 - 37 - 32 = 32 bytes of cipher text; 69 bytes or
            // fewer leave none and are rejected.
            int cipherLength = data.Length - HeaderSize - MacSize;
            // skipFileSizeCheck lifts only the multiple-of-16 rule, never the non-empty one.
            if (cipherLength <= 0 || (!skipFileSizeCheck && cipherLength % 16 != 0))
                throw new InvalidDataException("Invalid file length");

            byte[] salt = new byte[SaltSize];
            System.Array.Copy(data, 5, salt, 0, SaltSize);
            byte[] encKey, macKey;
            DeriveKeys(password, salt, out encKey, out macKey);

            // The MAC is checked before any decryption, so a wrong password or an altered file
            // fails here with Invalid HMAC.
            byte[] mac = HMACSHA256.HashData(macKey, new System.ReadOnlySpan<byte>(data, 0, data.Length - MacSize));
            if (!CryptographicOperations.FixedTimeEquals(mac, new System.ReadOnlySpan<byte>(data, data.Length - MacSize, MacSize)))
                throw new InvalidDataException("Invalid HMAC");

            using (Aes aes = Aes.Create())
            {
                aes.Key = encKey;
                // The IV sits just after the salt, at offset 21.
                output.Write(aes.DecryptCbc(new System.ReadOnlySpan<byte>(data, HeaderSize, cipherLength), new System.ReadOnlySpan<byte>(data, 5 + SaltSize, 16)));
            }
        }

        private static void DeriveKeys(string password, byte[] salt, out byte[] encKey, out byte[] macKey)
        {
            // 64 bytes are asked for: the first 32 are the AES key, the last 32 the HMAC key.
            byte[] keys = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, 64);
            encKey = keys[..32];
            macKey = keys[32..];
        }

        /// <summary>
        /// Copies from the stream's current position to its end.
        /// </summary>
        private static byte[] ReadAll(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
