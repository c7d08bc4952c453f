/*
 * Encrypts every file directly inside a source directory into a destination directory under a
 * passphrase, taking three command-line arguments: passphrase, source path and destination path.
 * Main checks the arguments, lists the source files, creates the destination if it is missing,
 * then passes each file to Encryption.Encrypt while counting inputs and successful outputs. Each
 * step writes a timestamped console line, and a summary of both counts closes the run. An
 * exception anywhere ends the run in the catch block, which prints only the error message and
 * skips the summary.
 */
using Encryptions;
using System;
using System.Collections.Generic;
using System.IO;
namespace CyvoNix
{
    class Program
    {
        static void Main(string[] args)
        {
            // Gives a 24-hour, millisecond-precision prefix for every log line. It is declared
            // outside the try so the catch block can use it too.
            string TIMESTAMP = "yyyy-MM-dd HH:mm:ss.fff";
            try
            {
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " =============================");
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " ===== APPLICATION START =====");
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " =============================");
                // These are declared before the argument check, so the summary still prints them
                // as 0 when the arguments are rejected.
                int FILE_INPUT_CNT = 0;
                int FILE_OUTPUT_CNT = 0;
                // Exactly three arguments are required. Any other count goes to the "not complete"
                // message.
                if (args != null && args.Length == 3)
                {
                    // Trimming turns a whitespace-only argument into an empty string, which the
                    // check below then rejects.
                    string PASSPHRASE = args[0].Trim();
                    string SOURCE_PATH = args[1].Trim();
                    string DESTINATION_PATH = args[2].Trim();
                    // The passphrase is masked in the log. An empty one prints as blank.
                    Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " PASSPHRASE: " + (string.IsNullOrEmpty(PASSPHRASE) ? "" : "********"));
                    Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " SOURCE_PATH: " + SOURCE_PATH);
                    Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " DESTINATION_PATH: " + DESTINATION_PATH);
                    if (!string.IsNullOrEmpty(PASSPHRASE) && !string.IsNullOrEmpty(SOURCE_PATH) && !string.IsNullOrEmpty(DESTINATION_PATH))
                    {
                        List<string> filelist = new List<string>();
                        // Lists only top-level files, not subdirectories. A missing source
                        // directory throws here and lands in the catch block.
                        string[] fileEntries = Directory.GetFiles(SOURCE_PATH);
                        for (int i = 0; i < fileEntries.Length; i++)
                        {
                            filelist.Add(fileEntries[i]);
                            Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " SOURCE FILE: " + new FileInfo(fileEntries[i]).Name);
                            // Counts every listed file, whatever the later encryption result.
                            FILE_INPUT_CNT++;
                        }
                        // With no source files, the destination directory is never created.
                        if (filelist.Count > 0)
                        {
                            if (!Directory.Exists(DESTINATION_PATH))
                            {
                                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " DESTINATION_PATH: " + DESTINATION_PATH + " does not exists");
                                Directory.CreateDirectory(DESTINATION_PATH);
                                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " Created new directory success");
                            }
                            foreach (string val in filelist)
                            {
                                FileInfo info = new FileInfo(val);
                                // The output keeps the source file name. For example, destination
                                // "D:\out" and file "a.txt" give "D:\out\a.txt".
                                string DESTINATION_PATH_FILE = DESTINATION_PATH + @"\" + info.Name;
                                // A false result is logged and the loop continues. An exception
                                // instead aborts all remaining files.
                                if (Encryption.Encrypt(val, DESTINATION_PATH_FILE, PASSPHRASE))
                                {
                                    Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " FILE: " + info.Name + ", encrypted success");
                                    // Only successful encryptions count, so input minus output is
                                    // the number of failed files.
                                    FILE_OUTPUT_CNT++;
                                }
                                else
                                {
                                    Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " FILE: " + info.Name + ", encrypt unsuccess");
                                }
                            }
                        }
                        else
                        {
                            Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " SOURCE_PATH: " + SOURCE_PATH + " is empty");
                        }
                    }
                    else
                    {
                        Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " Argument is empty");
                    }
                }
                else
                {
                    Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " Argument is not complete");
                }
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " =============================");
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " ========== SUMMARY ==========");
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " === TOTAL INPUT FILE: " + FILE_INPUT_CNT + " ===");
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " === TOTAL OUTPUT FILE: " + FILE_OUTPUT_CNT + " ===");
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " =============================");
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " ====== APPLICATION END ======");
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " =============================");
            }
            catch (Exception ex)
            {
                // Reached on any exception, in which case the summary block above is not printed.
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " *** ERROR ***");
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " " + ex.Message);
                Console.WriteLine(DateTime.Now.ToString(TIMESTAMP) + " *************");
            }
        }
    }
}
