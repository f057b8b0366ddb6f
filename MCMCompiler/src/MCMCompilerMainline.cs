/*
 * Parses the command line into precompile and compile flags, hands the chosen file to
 * MidaTec.MCMCompiler for processing, then emits the compiler's messages. A -convertTest switch
 * instead round-trips a fixed string through encodeString and decodeEncodedString.
 */
namespace MCMCompiler
{
    using System;
    using System.Security.Cryptography;
    using MidaTec;

    public class MCMCompilerMainline
    {
        public MCMCompilerMainline()
        {
         }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>

        [STAThread]
        static void Main(string[] args)
        {
            // Both flags default to true, so a bare filename gets both the precompile and the
            // compile step.
            bool compile = true;
            bool precompile = true;

            if (args.Length == 0 || args[0] == "")
            {
              Console.WriteLine("Usage: mcmCompiler [-nocompile|-compileonly] <filename>");
              return;
            }

            string filename = args[0];
            // This test exits before any compiling and prints output only when the decoded text
            // differs from the original.
            if (args[0] == "-convertTest")
            {
              MidaTec.MCMCompiler compilerC = new MidaTec.MCMCompiler();

              string ts = "ΑΒΨΔΕαβψδεABCDEabcde!!!!φγηιξ";
              string r = compilerC.encodeString(ts);
              string r1 = compilerC.decodeEncodedString(r);
              if (!ts.Equals(r1))
              {
                 Console.WriteLine("Test fails");
              }
              return;
            }

            if (args[0] == "-nocompile")
            {
              // A flag with no filename after it prints usage and exits; arguments past the second
              // are ignored.
              if (args.Length == 1 || args[1] == "")
              {
                Console.WriteLine("Usage: mcmCompiler [-nocompile|-compileonly] <filename>");
                return;
              }
              compile = false; precompile = true; filename = args[1];
            }
            if (args[0] == "-compileonly")
            {
              if (args.Length == 1 || args[1] == "")
              {
                Console.WriteLine("Usage: mcmCompiler [-nocompile|-compileonly] <filename>");
                return;
              }
              compile = true; precompile = false; filename = args[1];
            }

            MidaTec.MCMCompiler compiler = new MidaTec.MCMCompiler();
            compiler.process(filename, precompile, compile, true);
            // Messages are emitted once, after process returns.
            compiler.emitCompilerMessages();

        }
    }

} // namespace MCMCompiler
