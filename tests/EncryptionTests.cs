/*
 * Pins Encryption.Encrypt to fixed ciphertexts and shares the passphrase, the expected hex and the
 * Hex helper with CyvoNixTests.
 */
namespace Encryptions.Tests
{
    using System;
    using System.IO;
    using Xunit;

    public class EncryptionTests
    {
        // AES-128-CBC, zero IV, key = PBKDF2-HMAC-SHA1("p@ss", 16 zero bytes, 30 rounds, 16 bytes),
        // computed apart from Encryption.cs with Python's hashlib and openssl enc.
        public const string Passphrase = "p@ss";
        public const string AlphaCipher = "ABA8EE4CF550A88796BC77B8529BBE0A";
        public const string BravoCipher = "D6519DE1B2408957C4F0336174F119E9";

        /// <summary>
        /// BitConverter yields pairs such as "AB-A8-..." in upper case, and dropping the dashes
        /// gives the format of the constants.
        /// </summary>
        public static string Hex(string file)
        {
            return BitConverter.ToString(File.ReadAllBytes(file)).Replace("-", "");
        }

        [Fact]
        public void EncryptWritesTheCipherText()
        {
            // GetTempFileName creates an empty file, so fileOut already exists before Encrypt
            // writes to it.
            string fileIn = Path.GetTempFileName();
            string fileOut = Path.GetTempFileName();
            File.WriteAllText(fileIn, "alpha");

            Assert.True(Encryption.Encrypt(fileIn, fileOut, Passphrase));
            Assert.Equal(AlphaCipher, Hex(fileOut));
        }

        [Fact]
        public void EncryptOfAMissingFileThrows()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            // Assert.Throws requires exactly Exception, not a subclass such as
            // FileNotFoundException.
            Assert.Throws<Exception>(() => Encryption.Encrypt(missing, missing + ".out", Passphrase));
        }
    }
}
