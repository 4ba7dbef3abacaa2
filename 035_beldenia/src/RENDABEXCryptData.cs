/*
 * Provides AES-256 CBC encryption with PKCS7 padding, using a key and IV derived from a device
 * identifier. Key and IV both come from the Base64 form of the identifier's UTF-8 bytes: the key
 * is its first 32 characters and the IV is characters 10 to 25. The string overloads always use
 * this device's identifier and exchange Base64 text. The byte overloads accept an identifier and
 * fall back to this device's when it is null or empty. Data only decrypts with the identifier it
 * was encrypted with.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace RENDABEX.i4MEETING.Crypto
{
    public class RENDABEXCryptData
    {
        public static string DeviceUniqueIdentifier => SystemInfo.deviceUniqueIdentifier;
    
        /// <summary>
        /// Generate a key for AES protocol, 32 bytes long, based on the device ID in Base64
        /// </summary>
        private static string GenerateKey(string DeviceUniqueID = "")
        {
            // Requires a Base64 string of at least 32 characters, which means an identifier of at
            // least 22 UTF-8 bytes (22 bytes encode to 32 characters). Shorter input makes
            // Substring throw ArgumentOutOfRangeException.
            return GenerateSystemIDBase64(DeviceUniqueID).Substring(0, 32);
        }

        /// <summary>
        /// Generate a IV for AES protocol, 16 bytes long, based on the device ID in Base64
        /// </summary>
        private static string GenerateIV(string DeviceUniqueID = "")
        {
            // Needs at least 26 Base64 characters. When the key's length requirement is met, this
            // one is met too.
            return GenerateSystemIDBase64(DeviceUniqueID).Substring(10, 16);
        }

        /// <summary>
        /// Generate a systemid for AES protocol in Base64
        /// </summary>
        private static string GenerateSystemIDBase64(string DeviceUniqueID = "")
        {
            // Null and empty both select SystemInfo.deviceUniqueIdentifier, so the "" that the
            // string overloads pass means "this device".
            var deviceunique = string.IsNullOrEmpty(DeviceUniqueID) ? DeviceUniqueIdentifier : DeviceUniqueID;
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(deviceunique);
            string systemIDBase64 = System.Convert.ToBase64String(plainTextBytes);
            return systemIDBase64;
        }

        /// <summary>
        /// AES encryption
        /// </summary>
        public static string AESEncryption(string inputData)
        {
            AesCryptoServiceProvider AEScryptoProvider = new AesCryptoServiceProvider();

            AEScryptoProvider.BlockSize = 128;
            AEScryptoProvider.KeySize = 256;
            // Base64 characters are single ASCII bytes, so 32 characters give the 32-byte key that
            // KeySize 256 expects, and 16 give the 16-byte IV for the 128-bit block.
            AEScryptoProvider.Key = ASCIIEncoding.ASCII.GetBytes(GenerateKey(""));
            AEScryptoProvider.IV = ASCIIEncoding.ASCII.GetBytes(GenerateIV(""));
            AEScryptoProvider.Mode = CipherMode.CBC;
            AEScryptoProvider.Padding = PaddingMode.PKCS7;

            //convert plain text to Byte Array
            byte[] plainText = ASCIIEncoding.ASCII.GetBytes(inputData);

            string output = System.Convert.ToBase64String(AEScryptoProvider.CreateEncryptor(AEScryptoProvider.Key, AEScryptoProvider.IV).TransformFinalBlock(plainText, 0, plainText.Length));

            return output;
        }

        public static string AESDecryption(string inputData)
        {
            AesCryptoServiceProvider AEScryptoProvider = new AesCryptoServiceProvider();

            AEScryptoProvider.BlockSize = 128;
            AEScryptoProvider.KeySize = 256;
            AEScryptoProvider.Key = ASCIIEncoding.ASCII.GetBytes(GenerateKey(""));
            AEScryptoProvider.IV = ASCIIEncoding.ASCII.GetBytes(GenerateIV(""));
            AEScryptoProvider.Mode = CipherMode.CBC;
            AEScryptoProvider.Padding = PaddingMode.PKCS7;

            //convert Base64 text to Byte Array
            byte[] encryptText = System.Convert.FromBase64String(inputData);

            // CreateDecryptor without arguments uses the Key and IV set above, which are the same
            // values the encryptor receives explicitly.
            byte[] decryptText = AEScryptoProvider.CreateDecryptor().TransformFinalBlock(encryptText, 0, encryptText.Length);

            string output = ASCIIEncoding.ASCII.GetString(decryptText);

            return output;
        }

        /// <summary>
        /// Reverses the byte-array AESEncryption; it needs the same DeviceUniqueID, or empty on the
        /// same device, that was used to encrypt.
        /// </summary>
        public static byte[] AESDecryption(byte[] inputData, string DeviceUniqueID = "")
        {
            AesCryptoServiceProvider AEScryptoProvider = new AesCryptoServiceProvider();

            AEScryptoProvider.BlockSize = 128;
            AEScryptoProvider.KeySize = 256;
            AEScryptoProvider.Key = ASCIIEncoding.ASCII.GetBytes(GenerateKey(DeviceUniqueID));
            AEScryptoProvider.IV = ASCIIEncoding.ASCII.GetBytes(GenerateIV(DeviceUniqueID));
            AEScryptoProvider.Mode = CipherMode.CBC;
            AEScryptoProvider.Padding = PaddingMode.PKCS7;

            byte[] decryptText = AEScryptoProvider.CreateDecryptor().TransformFinalBlock(inputData, 0, inputData.Length);

            return decryptText;
        }

        public static byte[] AESEncryption(byte[] inputData, string DeviceUniqueID = "")
        {
            AesCryptoServiceProvider AEScryptoProvider = new AesCryptoServiceProvider();

            AEScryptoProvider.BlockSize = 128;
            AEScryptoProvider.KeySize = 256;
            AEScryptoProvider.Key = ASCIIEncoding.ASCII.GetBytes(GenerateKey(DeviceUniqueID));
            AEScryptoProvider.IV = ASCIIEncoding.ASCII.GetBytes(GenerateIV(DeviceUniqueID));
            AEScryptoProvider.Mode = CipherMode.CBC;
            AEScryptoProvider.Padding = PaddingMode.PKCS7;

            byte[] encrypted = AEScryptoProvider.CreateEncryptor(AEScryptoProvider.Key, AEScryptoProvider.IV).TransformFinalBlock(inputData, 0, inputData.Length);

            return encrypted;
        }
    }
}
