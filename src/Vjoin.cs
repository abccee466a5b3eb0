using System;
using System.IO;
using System.Linq; // count

/// <summary>
///     Joins Virtual HDD Files together.
/// </summary>
namespace vjoin {
    /// <summary>
    ///     Joins Virtual HDD Files together.
    /// </summary>
    class Vjoin {
        private string[] Arguments;

        private string[] FileList;
        private long TotalSize;

        /// <summary>
        ///     Joins Virtual HDD Files together.
        /// </summary>
        public Vjoin(string[] args) {
            Arguments = args;

            // Exit ends the process, so later steps can index Arguments and use FileList without
            // further checks.
            CheckCommandLine();
            CheckInput();
            CheckOutput();

            Join();
            Exit("Success", 0);
        }

        /// <summary>
        ///     Checks that the arguments is correct.
        /// </summary>
        private void CheckCommandLine() {
            // Any count but 0 or 2 exits here, so the next test only catches an empty command
            // line.
            if (Arguments.Count() != 2 && Arguments.Count() != 0) {
                Exit("Wrong number of parameters", 1);
            }

            if (Arguments.Count() == 0) {
                Exit("vjoin should be called like this.\nvjoin <input file>+<input file> <output file>", 1);
            }
        }

        /// <summary>
        ///     Checks that the input files exist.
        /// </summary>
        private void CheckInput() {
            // An empty name, as from "a++b", fails File.Exists and exits with code 3.
            FileList = Arguments[0].Split('+');
            foreach (string Source in FileList) {
                if (File.Exists(Source)) {
                    var fileInfo = new FileInfo(Source);
                    TotalSize += fileInfo.Length;
                    continue;
                }

                Exit("Not all input files exist", 3);
            }
        }

        /// <summary>
        ///     Checks that the output file is in a valid directory.
        /// </summary>
        private void CheckOutput() {
            FileInfo outputInfo = new FileInfo(Arguments[1]);

            // Getting the output directory
            string outputDir = outputInfo.DirectoryName;

            // Check write permission by creating and deleting a temporary directory
            try {
                // A scratch directory beside the output tests write access before the output is
                // created.
                Directory.CreateDirectory(Path.Combine(outputDir, "vjointestdir"));
            } catch {
                Exit("Destination is not writable", 4);
            }

            Directory.Delete(Path.Combine(outputDir, "vjointestdir"));
        }

        /// <summary>
        ///     Creates a joined file from the input files.
        /// </summary>
        private void Join() {
            byte[] buffer = new byte[4194304];

            int read = 0;

            int lastPercent = 0;
            long bytesRead = 0;

            decimal progress = 0;

            // File.Create truncates an existing output file.
            BinaryWriter writer = new BinaryWriter(File.Create(Arguments[1]));

            foreach (string Filename in FileList) {
                var reader = new BinaryReader(File.OpenRead(Filename));

                while ((read = reader.Read(buffer, 0, buffer.Length)) > 0) {
                    // Only the bytes read are written, since a file's last chunk is usually
                    // shorter than the 4 MiB buffer.
                    writer.Write(buffer, 0, read);
                    bytesRead += read;

                    // Rounding to two places prints at most once per percent; 8 MiB of 100 MiB
                    // gives 0.08, "Progress: 8%". With TotalSize 0 every file is empty, so this
                    // never runs.
                    if (progress < Math.Round(Convert.ToDecimal(bytesRead) / Convert.ToDecimal(TotalSize), 2)) {
                        progress = Math
                            .Round(Convert.ToDecimal(bytesRead) / Convert.ToDecimal(TotalSize), 2);
                        lastPercent = (int)(progress * 100);

                        Console.WriteLine("Progress: " + lastPercent + "%");
                    }
                }

                if (read < buffer.Length) {
                    reader.Close();
                }
            }

            writer.Close();
        }

        /// <summary>
        ///     Exits the program
        /// </summary>
        private void Exit(string Error, int ErrorCode) {
            Console.WriteLine(Error);
            Environment.ExitCode = ErrorCode;
            Environment.Exit(Environment.ExitCode);
        }
    }
}
