/*
 * Runs the CyvoNix.exe entry point inside the test process with a passphrase, a source folder and
 * a destination folder, captures its console output, and checks both the files it writes and its
 * printed messages. Expected ciphertexts come from EncryptionTests, so the end-to-end result must
 * match the Encrypt unit test byte for byte.
 */
namespace CyvoNix.Tests
{
    using System;
    using System.IO;
    using Encryptions.Tests;
    using Xunit;

    public class CyvoNixTests
    {
        /// <summary>
        /// Console.SetOut changes the process-wide writer, so finally restores it even when
        /// ExecuteAssembly throws. Without that, later tests would write into this StringWriter.
        /// CyvoNix.exe must sit beside the test assembly.
        /// </summary>
        private static string Run(params string[] args)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CyvoNix.exe"), args);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// A fresh GUID-named temp folder keeps tests from seeing each other's files.
        /// </summary>
        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        [Fact]
        public void EncryptsEveryFileIntoANewDestination()
        {
            string source = NewFolder();
            // Neither level of this path exists yet, and it lies outside the source folder.
            string destination = Path.Combine(source + "-out", "new");
            File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(source, "b.txt"), "bravo");

            string output = Run(EncryptionTests.Passphrase, source, destination);

            Assert.Equal(EncryptionTests.AlphaCipher, EncryptionTests.Hex(Path.Combine(destination, "a.txt")));
            Assert.Equal(EncryptionTests.BravoCipher, EncryptionTests.Hex(Path.Combine(destination, "b.txt")));
            Assert.Contains("TOTAL INPUT FILE: 2 ===", output);
            Assert.Contains("TOTAL OUTPUT FILE: 2 ===", output);
        }

        [Fact]
        public void StopsOnBadArgumentsAndFolders()
        {
            string source = NewFolder();
            string destination = Path.Combine(source, "out");

            // Only two of the three arguments are given.
            string output = Run(EncryptionTests.Passphrase, source);
            Assert.Contains("Argument is not complete", output);
            Assert.Contains("TOTAL INPUT FILE: 0 ===", output);

            // A whitespace-only source path is rejected.
            Assert.Contains("Argument is empty", Run(EncryptionTests.Passphrase, "  ", destination));

            output = Run(EncryptionTests.Passphrase, Path.Combine(source, "missing"), destination);
            Assert.Contains("*** ERROR ***", output);
            Assert.DoesNotContain("SUMMARY", output);

            // Source is still empty here. Because destination sits inside it, the program must not
            // create destination.
            Assert.Contains(source + " is empty", Run(EncryptionTests.Passphrase, source, destination));
            Assert.False(Directory.Exists(destination));
        }
    }
}
