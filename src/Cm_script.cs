/*
 * Runs a small console command language. Main enters Runtime_exec, which loops reading one command
 * per prompt and dispatches exact string matches such as Env.Echo() to static handler methods.
 * Run_System interprets the same commands from a .cms file, whose first line gives how many
 * following lines to consume, and lets some commands take their argument from the next file line.
 * Handlers switch console colours around each prompt and answer, and set the colour back to gray
 * before returning. Plugin_exec prepares a Plugins folder with copied tools and a sample script
 * that Run_System can execute.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Security;
using System.Threading;

namespace CMScript
{
    class CM_advanced_ini
    {
        public static void Main()
            { Runtime_exec(); }

        public Boolean eul_active = false;

        /// <summary>
        /// Prints the shared syntax error in red; the dispatcher defaults call it for any line that
        /// matches no known command.
        /// </summary>
        public static void Error001()
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write("Error of Syntax/CM Script\n");
            Console.ForegroundColor = ConsoleColor.Gray;
        }
//////////////////////////
//    Echo.Env.[...]    //
//////////////////////////
        public static void Echo_System()
        {
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.Write("Write here: ");
            Console.ForegroundColor = ConsoleColor.Green;
            // The line read is echoed back unchanged in yellow; at end of input it is null, and
            // the concatenation then prints only the newline.
            String Eul = Console.ReadLine();
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.Write(Eul + "\n");
            Console.ForegroundColor = ConsoleColor.Gray;
        }
//////////////////////////
//    Help.Env.[...]    //
//////////////////////////
        public static void Help_System()
        {
        // Only prints the command reference. Env.Br() and Env.AutoRunExt() work in scripts but are
        // not listed here.
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.Write("Help CM Script \n Syntax: ");
        Console.ForegroundColor = ConsoleColor.Green;
        Console.Write("Env.<Comand>() , Cms.<Command>()");
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.Write("\nCommands Env() :");
        Console.ForegroundColor = ConsoleColor.Green;
        Console.Write(" Echo , Exit , Clear , Run , RunExt , Sleep");
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.Write("\nCommands Cms() :");
        Console.ForegroundColor = ConsoleColor.Green;
        Console.Write(" Install");
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.Write("\nIn the cmd version the parameters are going to be ask.");
        Console.Write("\nIn case of error must be appeard an advise like this: ");
        Console.ForegroundColor = ConsoleColor.Red;
        Console.Write("<\"Error of Syntax/CM Script\"> or <\"Unknown Error/CM Script\">");
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.Write("\nLanguaje Script Syntax:");
        Console.ForegroundColor = ConsoleColor.Green;
        Console.Write("\n <Number of lines>\n<Commands>\n<Parameters>\n");
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.Write("\n<Version 1.1.0 By Bellavo>\n");
        Console.ForegroundColor = ConsoleColor.Gray;
        }
        //////////////////////////
        //    RunEx.Env.[...]   //
        //////////////////////////
        public static void RunExt_System()
        {
            // Any failure, such as an empty name or a file the system cannot start, lands in the
            // catch and prints the syntax error instead of ending the program.
            try
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.Write("Especificate the name of file. (file format needed): ");
                Console.ForegroundColor = ConsoleColor.Green;
                String Eul = Console.ReadLine();
                // The name goes straight to Process.Start, and the method returns without waiting
                // for the started process.
                Process Proces = new Process();
                Proces.StartInfo.FileName = @"" + Eul;
                Proces.Start();
                Console.ForegroundColor = ConsoleColor.Gray;
            }
            catch
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.Write("Error of Syntax/CM Script\n");
                Console.ForegroundColor = ConsoleColor.Gray;
            }
        }
//////////////////////////
//     Run.Env.[...]    //
//////////////////////////
        public static void Run_System()
        {
           // Any exception inside stops the rest of the script at that point and prints the syntax
           // error, returning control to whoever called Run.
           try
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.Write("Especificate the name of file (file format not needed) (.cms): ");
                Console.ForegroundColor = ConsoleColor.Green;
                String Eul = Console.ReadLine();
                Console.ForegroundColor = ConsoleColor.Yellow;
                // .cms is always appended, so typing Basics.cms opens Basics.cms.cms; relative
                // names resolve against the current working directory.
                StreamReader Sr = new StreamReader(Eul + ".cms");
                // The first line is the count of lines that follow; non-numeric text or a value
                // above 32767 makes ToInt16 throw and aborts the script through the catch.
                String Lines = Sr.ReadLine();
                // Contador counts consumed lines, command and argument lines alike; Parameter is a
                // mode flag: 0 reads a command, 1 a file to start, 2 text to print, 3 a sleep
                // time.
                int Contador = 0, Parameter = 0;
                while (Contador < Convert.ToInt16(Lines))
                {
                    String InputCall = Sr.ReadLine();
                    if (Parameter == 0)
                    {
                        switch (InputCall)
                        {
                            // Ends the whole process, not just the script, including an
                            // interactive session that called Run.
                            case "Env.Exit()":
                                Contador++;
                                Console.ForegroundColor = ConsoleColor.Gray;
                                Environment.Exit(0);
                                break;
                            case "Env.Clear()":
                                Contador++;
                                Console.Clear();
                                break;
                            case "Env.Echo()":
                                Contador++;
                                Parameter = 2;
                                break;
                            case "Env.Help()":
                                Contador++;
                                Help_System();
                                break;
                            case "Env.Br()":
                                Contador++;
                                Console.Write("\n");
                                break;
                            case "Env.RunExt()":
                                Contador++;
                                RunExt_System();
                                break;
                            // A nested Run prompts on the console for another file name; the outer
                            // script resumes once the inner one finishes or fails.
                            case "Env.Run()":
                                Contador++;
                                Run_System();
                                break;
                            case "Env.AutoRunExt()":
                                Contador++;
                                Parameter = 1;
                                break;
                            case "Env.Sleep()":
                                Contador++;
                                Parameter = 3;
                                break;
                            case "Cms.Install()":
                                Contador++;
                                Plugin_exec();
                                break;
                            // An unknown line still counts toward the total, so the script keeps
                            // going after printing the error.
                            default:
                                Contador++;
                                Error001();
                                break;
                        }
                    }
                    // Checked right after the switch in the same pass, so the argument is always
                    // the line directly after its command, and reading it adds one more to
                    // Contador.
                    if (Parameter == 1)
                    {
                        InputCall = Sr.ReadLine();
                        Parameter = 0;
                        Process Proces = new Process();
                        Proces.StartInfo.FileName = @"" + InputCall;
                        Proces.Start();
                        Contador++;
                    }
                    if (Parameter == 2)
                    {
                        InputCall = Sr.ReadLine();
                        Parameter = 0;
                        // Prints the argument line as is, without interpreting it as a command.
                        Console.WriteLine(@"" + InputCall);
                        Contador++;
                    }
                    if (Parameter == 3)
                    {
                        InputCall = Sr.ReadLine();
                        Parameter = 0;
                        // The value is in milliseconds and limited to 32767 by ToInt16; larger or
                        // non-numeric values throw and stop the rest of the script.
                        Thread.Sleep(Convert.ToInt16(InputCall));
                        Contador++;
                    }
                }
            }
            catch
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.Write("Error of Syntax/CM Script\n");
                Console.ForegroundColor = ConsoleColor.Gray;
            }
        }
        //////////////////////////
        //    Sleep.Env.[...]   //
        //////////////////////////
        public static void Sleep_System()
        {
            try
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.Write("Time of sleep: ");
                Console.ForegroundColor = ConsoleColor.Green;
                String Eul = Console.ReadLine();
                // Same limit as the scripted sleep: at most 32767 milliseconds, and anything that
                // is not a number shows the syntax error.
                Thread.Sleep(Convert.ToInt16(Eul));
                Console.ForegroundColor = ConsoleColor.Gray;
            }
            catch
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.Write("Error of Syntax/CM Script\n");
                Console.ForegroundColor = ConsoleColor.Gray;
            }
        }
//////////////////////////
//    Plugin.Env.[...] //
//////////////////////////
        public static void Plugin_exec()
        {
            try
            {
                // Each of the three checks prints one # inside the brackets, whether the item
                // already existed or was just made, so a full run shows [###] Done.
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.Write("Checking Data ");
                Console.ForegroundColor = ConsoleColor.Blue;
                Console.Write("[");
                if (Directory.Exists("Plugins"))
                    Console.Write("#");
                else
                {
                    Directory.CreateDirectory(@"Plugins");
                    Console.Write("#");
                }
                if (File.Exists(@"Plugins/wget.exe") && File.Exists(@"Plugins/unrar.exe"))
                    Console.Write("#");
                else
                {
                    // If either tool is missing, both are copied from the working directory,
                    // overwriting any copy already present; a missing source file throws.
                    File.Copy(@"wget.exe", @"Plugins/wget.exe", true);
                    File.Copy(@"unrar.exe", @"Plugins/unrar.exe", true);
                    Console.Write("#");
                }
                if (File.Exists(@"Plugins/Basics.cms"))
                    Console.Write("#]");
                else
                {
                    StreamWriter SW = new StreamWriter(@"Plugins/Basics.cms");
                    // Count 4 covers every line that follows: Env.Echo() (1), its text (2),
                    // Env.Echo() (3), its text (4), so running Plugins/Basics prints both
                    // messages.
                    SW.Write("4\nEnv.Echo()\nCorrect Install\nEnv.Echo()\nThis file isnt a plugin");
                    SW.Close();
                    Console.Write("#]");
                }
                Console.ForegroundColor = ConsoleColor.Green;
                Console.Write(" Done \n");
            }
            catch
            {
                // Closes the bracket left open by the progress marks before printing the error;
                // folders or files made earlier in this run stay in place.
                Console.Write("]\n");
                Console.ForegroundColor = ConsoleColor.Red;
                Console.Write("Unknown Error/CM Script\n");
                Console.ForegroundColor = ConsoleColor.Gray;
            }
        }
////////////////////////////
//    MainRuntime.Env.[...] //
////////////////////////////
        public static void Runtime_exec()
        {
            // Loops until Env.Exit() or end of input; the prompt is drawn in yellow and input is
            // read in gray.
            String Input = "*";
            while (true)
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.Write("usr/@:");
                Console.ForegroundColor = ConsoleColor.Gray;
                Input = Console.ReadLine();
                // Only exact, case-sensitive matches run, and surrounding spaces make a command
                // unknown. Env.Br() and Env.AutoRunExt() are accepted only inside scripts.
                switch (Input)
                {
                    // ReadLine returns null when standard input ends, so closed or piped input
                    // exits like Env.Exit() instead of looping forever.
                    case null:
                    case "Env.Exit()":
                        Console.ForegroundColor = ConsoleColor.Gray;
                        Environment.Exit(0);
                        break;
                    case "Env.Clear()":
                        Console.Clear();
                        break;
                    case "Env.Echo()":
                        Echo_System();
                        break;
                    case "Env.Help()":
                        Help_System();
                        break;
                    case "Env.RunExt()":
                        RunExt_System();
                        break;
                    case "Env.Run()":
                        Run_System();
                        break;
                    case "Env.Sleep()":
                        Sleep_System();
                        break;
                    case "Cms.Install()":
                        Plugin_exec();
                        break;
                    default:
                        Error001();
                        break;
                } 
            }
        }
    }
}
