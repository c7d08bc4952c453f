/*
 * Encrypts data with Rijndael in CBC mode, using a 16-byte key derived from a password by PBKDF2
 * and a fixed IV. generateKey turns the password into key bytes. GetRijndaelManaged wraps them in
 * a configured cipher, and the byte and string overloads run the whole input through it in one
 * TransformFinalBlock call. The public Encrypt streams a file through a CryptoStream built with
 * the same settings, so its output decrypts with those same settings.
 */
namespace Encryptions
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Generators;
    using Org.BouncyCastle.Crypto.Parameters;

    public static class Encryption
    {
        private static byte[] salt8 = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private static byte[] salt16 = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        private const int itrcount = 30;
        private const int keylength = 128;

        /// <summary>
        /// Each password character becomes one byte, then PBKDF2 runs 30 iterations with salt16;
        /// keylength counts bits, so 128 yields a 16-byte key.
        /// </summary>
        private static byte[] generateKey(String key)
        {
            byte[] passwordBytes = PbeParametersGenerator.Pkcs5PasswordToBytes(key.ToCharArray());

            Pkcs5S2ParametersGenerator parametersGenerator = new Pkcs5S2ParametersGenerator();
            parametersGenerator.Init(passwordBytes, salt16, itrcount);
            
            KeyParameter keyParam = (KeyParameter)parametersGenerator.GenerateDerivedParameters(keylength);

            return keyParam.GetKey();
        }
        
        private static RijndaelManaged GetRijndaelManaged(String secretKey)
        {
            byte[] keyBytes = new byte[16];

            byte[] secretKeyBytes = generateKey(secretKey);
            // Copies at most 16 bytes; the derived key is 16 bytes, so it fills keyBytes exactly,
            // and a shorter result would leave the remaining bytes zero.
            Array.Copy(secretKeyBytes, keyBytes, Math.Min(keyBytes.Length, secretKeyBytes.Length));

            return new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7, KeySize = keylength, BlockSize = keylength, Key = keyBytes, IV = salt16 };
        }

        private static Byte[] Encrypt(Byte[] plainBytes, RijndaelManaged rijndaelManaged)
        {
            // One call adds PKCS7 padding, so the output is the input length rounded up to the
            // next multiple of 16: 20 bytes give 32, and 16 bytes also give 32.
            return rijndaelManaged.CreateEncryptor().TransformFinalBlock(plainBytes, 0, plainBytes.Length);
        }

        private static Byte[] Decrypt(Byte[] encryptedData, RijndaelManaged rijndaelManaged)
        {
            // Removes the PKCS7 padding; a wrong key or damaged data can fail the padding check
            // and throw CryptographicException.
            return rijndaelManaged.CreateDecryptor().TransformFinalBlock(encryptedData, 0, encryptedData.Length);
        }

        private static String Encrypt(String plainText, String key)
        {
            var plainBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(Encrypt(plainBytes, GetRijndaelManaged(key)));
        }

        private static String Decrypt(String encryptedText, String key)
        {
            // Throws FormatException when the text is not valid Base64.
            var encryptedBytes = Convert.FromBase64String(encryptedText);
            return Encoding.UTF8.GetString(Decrypt(encryptedBytes, GetRijndaelManaged(key)));
        }

        /// <summary>
        /// The input file is opened before the output, so a missing input throws before any output
        /// file is created or truncated; failures are rethrown, so the method returns true or
        /// throws.
        /// </summary>
        public static bool Encrypt(string fileIn, string fileOut, string Password)
        {
            bool isDone = false;
            try
            {
                // Read the input file
                using FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);

                // Create the output file
                using FileStream fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);

                // Repeats the key and cipher setup of GetRijndaelManaged, so the file output
                // matches what Decrypt with GetRijndaelManaged(Password) accepts.
                byte[] keyBytes = new byte[16];

                byte[] secretKeyBytes = generateKey(Password);
                Array.Copy(secretKeyBytes, keyBytes, Math.Min(keyBytes.Length, secretKeyBytes.Length));

                RijndaelManaged RijndaelCipher = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7, KeySize = keylength, BlockSize = keylength, Key = keyBytes, IV = salt16 };

                // Create the CryptoStream
                using CryptoStream cs = new CryptoStream(fsOut, RijndaelCipher.CreateEncryptor(), CryptoStreamMode.Write);

                // Read from the input file and write to the crypto stream
                int data;
                int dataPerLoop = 4096;
                byte[] buffData = new byte[dataPerLoop];
                do
                {
                    // Read returns 0 at end of file; the zero-length Write that follows adds
                    // nothing, and the loop then stops.
                    data = fsIn.Read(buffData, 0, dataPerLoop);
                    cs.Write(buffData, 0, data);
                    
                }
                while (data != 0);

                // Close the streams
                cs.Close();
                // cs.Close above writes the padded final block and also closes fsOut; without it
                // the last block would be missing.
                fsIn.Close();
                isDone = true;
            }
            catch (Exception ex)
            {
                isDone = false;
                // Keeps the message and puts the original exception in InnerException.
                throw new Exception(ex.Message, ex);
            }
            return isDone;
        }

    }
}
