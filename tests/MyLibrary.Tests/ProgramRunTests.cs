using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MyLibrary.Tests
{
    /// <summary>
    /// Starts the program as a person does here: its own process on the tests' display, the
    /// virtual controller driven through the start-up hook from a named pipe.
    /// </summary>
    public class ProgramRunTests
    {
        static Process Start(string arguments, string storage, string padScript, params string[] environment)
        {
            string folder = AppContext.BaseDirectory;
            string pipe = Path.Combine(storage, "pad");
            Directory.CreateDirectory(storage);
            Process.Start("mkfifo", pipe).WaitForExit();

            var start = new ProcessStartInfo("dotnet", arguments)
            {
                WorkingDirectory = folder,
            };
            start.Environment["ALSOFT_DRIVERS"] = "null";
            start.Environment["DOTNET_STARTUP_HOOKS"] = Path.Combine(folder, "Stubs.dll");
            start.Environment["XNA_VIRTUAL_PAD"] = pipe;
            start.Environment["XNA_STORAGE_DIR"] = storage;
            foreach (string variable in environment)
            {
                start.Environment[variable] = "1";
            }

            Process program = Process.Start(start);
            File.WriteAllText(pipe, padScript);
            return program;
        }

        static int Run(string storage, string padScript, params string[] environment)
        {
            using (Process program = Start("MyLibrary.dll", storage, padScript, environment))
            {
                if (!program.WaitForExit(90000))
                {
                    program.Kill(true);
                    Assert.Fail("The program did not end.");
                }
                return program.ExitCode;
            }
        }

        /// <summary>
        /// Start at "Press Start" signs in and saves settings; Exit on the main menu asks, and yes
        /// ends the program with code 0.
        /// </summary>
        [Fact]
        public void ExitConfirmedEndsTheProgram()
        {
            string storage = Path.Combine(Path.GetTempPath(), "mylibrary-run-" + Guid.NewGuid());
            Assert.Equal(0, Run(storage, "wait 9000\nStart\nwait 3000\nDPadUp\nwait 500\nA\nwait 1500\nA\n"));
            Assert.True(File.Exists(Path.Combine(storage, "Classic Works Library", "settings.xml")));
        }

        /// <summary>
        /// With no profile the program asks; yes reaches the main menu (whose B asks to exit) and
        /// nothing is written.
        /// </summary>
        [Fact]
        public void WithoutAProfileTheProgramGoesOnAndWritesNothing()
        {
            string storage = Path.Combine(Path.GetTempPath(), "mylibrary-run-" + Guid.NewGuid());
            Assert.Equal(0, Run(storage, "wait 9000\nStart\nwait 2000\nA\nwait 3000\nB\nwait 1500\nA\n", "XNA_SIGNIN_NONE"));
            Assert.False(Directory.Exists(Path.Combine(storage, "Classic Works Library")));
        }

        /// <summary>
        /// The engine example's slideshow is its first screen, loaded before the screen manager's
        /// first update: it starts, and A past both slides closes it without ending the program.
        /// </summary>
        [Fact]
        public void ExampleSlideshowStartsBeforeTheFirstUpdate()
        {
            string storage = Path.Combine(Path.GetTempPath(), "mylibrary-run-" + Guid.NewGuid());
            using (Process program = Start("ObneLinExample.dll slideshow", storage, "wait 3000\nA\nwait 500\nA\n"))
            {
                Assert.False(program.WaitForExit(8000), "The example ended.");
                program.Kill(true);
            }
        }
    }
}
