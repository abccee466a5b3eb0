/*
 * Tests vjoin end to end by starting it with dotnet in a temporary folder and checking its exit
 * code and standard output. Each test writes its inputs there, calls Run and then checks the
 * results; Dispose deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace vjoin.Tests {
    /// <summary>
    ///     Runs the built vjoin in a child process, since it ends its process with Environment.Exit.
    /// </summary>
    public class VjoinTests : IDisposable {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own empty folder.
        /// </summary>
        private readonly string Dir = Directory.CreateTempSubdirectory("vjoin").FullName;

        public void Dispose() {
            Directory.Delete(Dir, true);
        }

        /// <summary>
        ///     Starts vjoin in the temporary folder and returns its exit code and output.
        /// </summary>
        private (int, string) Run(params string[] args) {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Dir, RedirectStandardOutput = true };
            // Passing the dll first makes the test's arguments into vjoin's own arguments.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "vjoin.dll"));
            foreach (string arg in args) {
                start.ArgumentList.Add(arg);
            }

            using var process = Process.Start(start);
            // Reading all of the output before waiting keeps the child from blocking on a full
            // pipe.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output);
        }

        [Fact]
        public void JoinsInputsInOrder() {
            byte[][] parts = { new byte[] { 1, 2, 3 }, new byte[5000000], new byte[] { 9, 8 } };
            // A nonzero last byte makes the comparison fail if the end of the large part is
            // dropped or left as zero.
            parts[1][4999999] = 7;
            for (int i = 0; i < parts.Length; i++) {
                File.WriteAllBytes(Path.Combine(Dir, "p" + i), parts[i]);
            }

            var (code, output) = Run("p0+p1+p2", "joined");

            Assert.Equal(0, code);
            Assert.Contains("Progress: 100%", output);
            Assert.Contains("Success", output);
            Assert.Equal(parts.SelectMany(p => p).ToArray(), File.ReadAllBytes(Path.Combine(Dir, "joined")));
        }

        /// <summary>
        /// The file a exists in every case, so a+missing fails only because of the missing part,
        /// and a/out cannot be written because a is a file.
        /// </summary>
        [Theory]
        [InlineData(1, "vjoin should be called like this.")]
        [InlineData(1, "Wrong number of parameters", "a")]
        [InlineData(3, "Not all input files exist", "a+missing", "out")]
        [InlineData(4, "Destination is not writable", "a", "a/out")]
        public void RefusesWithExitCode(int expectedCode, string message, params string[] args) {
            File.WriteAllText(Path.Combine(Dir, "a"), "a");

            var (code, output) = Run(args);

            Assert.Equal(expectedCode, code);
            Assert.Contains(message, output);
        }
    }
}
