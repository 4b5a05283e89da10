/*
 * Tests the console script program end to end. Each test starts the built DLL through dotnet in a
 * temporary folder, types lines on its standard input, then checks the printed text, the exit code
 * or files left behind. A marker shell script that creates a file named ran shows that the program
 * really started an external file.
 */
using System.Diagnostics;
using Xunit;

namespace CMScript.Tests
{
    public class CmScriptTests
    {
        // Runs the built program as its users do: in a fresh working folder, typed lines on its standard input.
        static (string Output, int Code) Run(string dir, params string[] lines)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "CMScript.dll"))
            { WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true };
            using var program = Process.Start(start)!;
            foreach (var line in lines)
                program.StandardInput.WriteLine(line);
            // Closing standard input signals end of input, which the prompt test relies on to end
            // a session that never types Env.Exit().
            program.StandardInput.Close();
            // Reading starts before the wait so a full output pipe cannot stall the child; Result
            // then blocks until all output is read.
            var output = program.StandardOutput.ReadToEndAsync();
            // A program still running after 15 seconds is killed, and it is reported as -1 if
            // HasExited is still false.
            if (!program.WaitForExit(15000)) program.Kill();
            return (output.Result, program.HasExited ? program.ExitCode : -1);
        }

        static string NewFolder() => Directory.CreateTempSubdirectory("cms").FullName;

        static void WriteMarker(string dir)
        {
            var path = Path.Combine(dir, "mark.sh");
            File.WriteAllText(path, "#!/bin/sh\ntouch ran\n");
            // The execute bit lets RunExt start the script directly; SetUnixFileMode is not
            // supported on Windows, so these tests need a Unix system.
            File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        static bool Ran(string dir)
        {
            // Polls up to 50 times at 100 ms, so the started script gets about five seconds to
            // create its file.
            for (var i = 0; i < 50 && !File.Exists(Path.Combine(dir, "ran")); i++) Thread.Sleep(100);
            return File.Exists(Path.Combine(dir, "ran"));
        }

        [Fact]
        public void Prompt_ReportsUnknownCommand_GoesOn_AndExits_OnExitOrEndOfInput()
        {
            // In the first input, Env.Help after Env.Exit must never run; the second shows that
            // end of input ends the session the same way.
            foreach (var lines in new[] { new[] { "Env.Nope()", "Env.Exit()", "Env.Help()" }, new[] { "Env.Nope()" } })
            {
                var (output, code) = Run(NewFolder(), lines);
                // Exactly one prompt and error line, then a second prompt with no newline after
                // it.
                Assert.Equal("usr/@:Error of Syntax/CM Script\nusr/@:", output);
                Assert.Equal(0, code);
            }
        }

        [Fact]
        public void Echo_WritesTheTypedText()
        {
            Assert.Contains("Write here: hello world\n", Run(NewFolder(), "Env.Echo()", "hello world", "Env.Exit()").Output);
        }

        [Fact]
        public void Help_ListsEnvAndCmsCommands()
        {
            var output = Run(NewFolder(), "Env.Help()", "Env.Exit()").Output;
            Assert.Contains("Commands Env() : Echo , Exit , Clear , Run , RunExt , Sleep", output);
            Assert.Contains("Commands Cms() : Install", output);
        }

        [Fact]
        public void Sleep_AcceptsMilliseconds_RejectsText()
        {
            var output = Run(NewFolder(), "Env.Sleep()", "20", "Env.Sleep()", "abc", "Env.Exit()").Output;
            // The valid value 20 prints nothing after its prompt, while abc gives one syntax
            // error.
            Assert.Equal("usr/@:Time of sleep: usr/@:Time of sleep: Error of Syntax/CM Script\nusr/@:", output);
        }

        [Fact]
        public void RunExt_StartsTheFile_ReportsMissingOne()
        {
            var dir = NewFolder();
            WriteMarker(dir);
            var output = Run(dir, "Env.RunExt()", "mark.sh", "Env.RunExt()", "missing.sh", "Env.Exit()").Output;
            Assert.True(Ran(dir));
            // Dropping the piece before the first split leaves one piece per error, so only
            // missing.sh may fail.
            Assert.Single(output.Split("Error of Syntax/CM Script")[1..]);
        }

        [Fact]
        public void Run_ExecutesScript_ReportsMissingOne()
        {
            var dir = NewFolder();
            WriteMarker(dir);
            File.WriteAllText(Path.Combine(dir, "job.cms"),
                "10\nEnv.Echo()\nhi there\nEnv.Br()\nEnv.Sleep()\n20\nEnv.Nope()\nEnv.AutoRunExt()\nmark.sh\nEnv.Echo()\nend\n");
            var output = Run(dir, "Env.Run()", "job", "Env.Run()", "none", "Env.Exit()").Output;
            Assert.Contains("(.cms): hi there\n\nError of Syntax/CM Script\nend\nusr/@:", output);
            // A missing script prints its prompt text followed directly by the syntax error.
            Assert.EndsWith("(.cms): Error of Syntax/CM Script\nusr/@:", output);
            Assert.True(Ran(dir));
        }

        [Fact]
        public void Install_SetsUpPlugins_FailsWithoutPrograms()
        {
            var dir = NewFolder();
            // Install only needs these two names to exist in the working folder.
            File.WriteAllText(Path.Combine(dir, "wget.exe"), "wget");
            File.WriteAllText(Path.Combine(dir, "unrar.exe"), "unrar");
            var output = Run(dir, "Cms.Install()", "Env.Run()", "Plugins/Basics", "Env.Exit()").Output;
            Assert.Contains("Checking Data [###] Done \n", output);
            foreach (var name in new[] { "wget.exe", "unrar.exe", "Basics.cms" })
                Assert.True(File.Exists(Path.Combine(dir, "Plugins", name)), name);
            Assert.Contains("Correct Install\nThis file isnt a plugin\n", output);

            Assert.Contains("Unknown Error/CM Script", Run(NewFolder(), "Cms.Install()", "Env.Exit()").Output);

            // A second install in the same folder must restore the deleted file.
            File.Delete(Path.Combine(dir, "Plugins", "unrar.exe"));
            Assert.Contains("Checking Data [###] Done \n", Run(dir, "Cms.Install()", "Env.Exit()").Output);
            Assert.True(File.Exists(Path.Combine(dir, "Plugins", "unrar.exe")));
        }
    }
}
