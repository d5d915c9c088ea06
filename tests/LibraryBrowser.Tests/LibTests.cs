/*
 * Tests the library browser against a temporary folder tree and a console whose input and output
 * are swapped for strings. The constructor builds the tree. Each test scans it with a new Lib and
 * checks either the found scripts and sub libraries or what AskUser returns for typed answers.
 * Dispose puts the real console streams back before deleting the folder.
 */
using System;
using System.IO;
using Xunit;

namespace LibraryBrowser.Tests
{
    public class LibTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own uniquely named
        /// folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "lib" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The real console streams are kept so Dispose can restore them; otherwise later tests
        /// would keep reading and writing the replaced ones.
        /// </summary>
        readonly TextReader stdin = Console.In;
        readonly TextWriter stdout = Console.Out;
        readonly StringWriter output = new StringWriter();

        public LibTests()
        {
            // The test host has no console window, so one is given.
            Program.WH = 25;
            Program.WW = 80;
            Directory.CreateDirectory(Path.Combine(dir, "demo"));
            File.WriteAllText(Path.Combine(dir, "demo", "main.sac"), "output 1");
            Directory.CreateDirectory(Path.Combine(dir, "sub", "inner"));
            File.WriteAllText(Path.Combine(dir, "sub", "inner", "main.sac"), "output 2");
        }

        public void Dispose()
        {
            Console.SetIn(stdin);
            Console.SetOut(stdout);
            Directory.Delete(dir, true);
        }

        object Ask(Lib lib, string input)
        {
            Console.SetIn(new StringReader(input));
            // One StringWriter serves the whole test, so the text from every Ask piles up and can
            // be checked at the end.
            Console.SetOut(output);
            return lib.AskUser();
        }

        [Fact]
        public void ScanTellsScriptsFromSubLibs()
        {
            var lib = new Lib(dir);
            // "demo" holds main.sac, so it is a script; "sub" holds only a folder with main.sac,
            // so it becomes a sub library pointing back to its root.
            Assert.Equal("demo", Assert.Single(lib.Scripts).name);
            var sub = Assert.Single(lib.SubLibs);
            Assert.Equal("sub", sub.name);
            Assert.Same(lib, sub.root);
            Assert.Equal("inner", Assert.Single(sub.Scripts).name);
        }

        [Fact]
        public void ChoiceByIdAndName()
        {
            var lib = new Lib(dir);
            // Sub libraries are numbered before scripts: with one of each, 0 is "sub" and 1 is
            // "demo", and name lookup ignores case.
            Assert.Same(lib.SubLibs[0], Ask(lib, "0\n"));
            Assert.Same(lib.Scripts[0], Ask(lib, "1\n"));
            Assert.Same(lib.Scripts[0], Ask(lib, "DEMO\n"));
            Assert.Null(Ask(lib, "-1\n"));
            var sub = lib.SubLibs[0];
            // In a sub library, "back" and -1 both return the parent, while -1 at the root returns
            // null.
            Assert.Same(lib, Ask(sub, "back\n"));
            Assert.Same(lib, Ask(sub, "-1\n"));
        }

        [Fact]
        public void ErrorsAskAgain()
        {
            var lib = new Lib(dir);
            // The only ids are 0 and 1, so "2" is out of range and "nothing" matches no name. Each
            // prints its message and the same call reads on until "1".
            Assert.Same(lib.Scripts[0], Ask(lib, "2\nnothing\n1\n"));
            Assert.Contains("id #2 is out of posible range", output.ToString());
            Assert.Contains("\"nothing\" is not defined", output.ToString());
        }
    }
}
