/*
 * Writes small .sac scripts into a fresh temporary folder and runs them through Script, recording
 * each output line and each stop. The tests cover every kind of statement across two files, the
 * callif comparisons, starting at an entry label, errors raised while loading, missing labels
 * found while running, and files that reference each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using StmParser;
using Xunit;

namespace LibraryBrowser.Tests
{
    public class ScriptTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "sac" + Guid.NewGuid().ToString("N"));
        readonly List<string> lines = new List<string>();
        /// <summary>
        /// Counts stopped events, so a test can check that one full run stops exactly once.
        /// </summary>
        int stopped;

        public ScriptTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        string Write(string name, params string[] text)
        {
            string path = Path.Combine(dir, name);
            // Lines are joined with "\n" and there is no trailing newline.
            File.WriteAllText(path, string.Join("\n", text));
            return path;
        }

        /// <summary>
        /// Loads and runs a script the way ScriptRunner does, with the entry as ScriptFile builds it.
        /// </summary>
        List<string> Run(string entry)
        {
            // An entry may carry "#label": "main.sac#start" loads main.sac, and the whole entry
            // goes to Execute so the run begins at #start.
            var scr = new Script(entry.Split('#')[0]);
            // The same list is returned by every Run in a test, so output adds up across calls.
            scr.otp += lines.Add;
            scr.stopped += () => stopped++;
            scr.Execute(entry);
            return lines;
        }

        [Fact]
        public void EveryStatementAcrossTwoFiles()
        {
            Write("lib.sac",
                "#twice",
                "n=n*2",
                "output \"lib \"+n",
                "return",
                "#never",
                "output \"not reached\"");
            Write("main.sac",
                "!fref=lib.sac",
                "n=3",
                "output n",
                "call \"lib.sac#twice\"",
                "callif n = 6 \"#yes\" \"#no\"",
                "output \"after callif\"",
                "call \"#sub\"",
                "s=\"A\"+n",
                "output s",
                "s=null",
                "output \"[\"+s+\"]\"",
                "return",
                "#yes",
                "output \"yes\"",
                "return",
                "#no",
                "output \"no\"",
                "return",
                "#sub",
                "output \"sub\"");
            Run(dir + @"\main.sac");
            // Trace: 3 is printed, then lib's #twice doubles n and prints "lib 6" and returns. n =
            // 6 picks #yes, and #sub runs to the end of the file. "A"+n is expected back as "a6",
            // and a null s joins as empty text. lib's #never is not reached.
            Assert.Equal(new[] { "3", "lib 6", "yes", "after callif", "sub", "a6", "[]" }, lines);
            // Returns from calls and the end of #sub raise no stop; only the run as a whole does.
            Assert.Equal(1, stopped);
        }

        [Theory]
        [InlineData("=", 2, "no")]
        [InlineData("<", 2, "no")]
        [InlineData(">", 2, "yes")]
        [InlineData("<=", 3, "yes")]
        [InlineData(">=", 4, "no")]
        public void CallIfSigns(string sign, int right, string expected)
        {
            // The left side is always 3: "= 2" and "< 2" are false, "> 2" and "<= 3" are true, and
            // ">= 4" is false, so both branches are used.
            Write("main.sac", "callif 3 " + sign + " " + right + " \"#yes\" \"#no\"", "return", "#yes", "output \"yes\"", "return", "#no", "output \"no\"");
            Assert.Equal(new[] { expected }, Run(Path.Combine(dir, "main.sac")));
        }

        [Fact]
        public void CallIfComparesTextsOrdinally()
        {
            // Text is compared character by character: '1' comes before '9', so "10" < "9" is
            // true, while a numeric comparison would be false.
            Write("main.sac", "a=\"10\"", "callif a < \"9\" \"#yes\" \"#no\"", "return", "#yes", "output \"yes\"", "return", "#no", "output \"no\"");
            Assert.Equal(new[] { "yes" }, Run(Path.Combine(dir, "main.sac")));
        }

        [Fact]
        public void EntryLabelAndFallThrough()
        {
            Write("main.sac", "output 1", "#start", "output 2", "#next", "output 3");
            // Starting at #start skips "output 1". Reaching #next does not stop the run, so it
            // falls through to "output 3".
            Assert.Equal(new[] { "2", "3" }, Run(dir + @"\main.sac#start"));
        }

        [Fact]
        public void LoadErrors()
        {
            // Each of these is thrown by the constructor, before anything runs: an unknown
            // operation, an unknown directive, an fref to a missing file, too few parameters, or a
            // label containing '%'. callif needs both labels.
            Assert.Throws<UndefinedOperNameException>(() => new Script(Write("a.sac", "jump 1")));
            Assert.Throws<UndefinedDirectiveNameException>(() => new Script(Write("b.sac", "!include=x.sac")));
            Assert.Throws<RefFileNotFound>(() => new Script(Write("c.sac", "!fref=none.sac")));
            Assert.Throws<InsufficientOperParamCount>(() => new Script(Write("d.sac", "call")));
            Assert.Throws<InsufficientOperParamCount>(() => new Script(Write("e.sac", "output")));
            Assert.Throws<InsufficientOperParamCount>(() => new Script(Write("f.sac", "callif 1 = 1 \"#a\"")));
            Assert.Throws<InvalidLabelCharactersException>(() => new Script(Write("g.sac", "#a%b")));
        }

        [Fact]
        public void MissingLabelsThrowWhenRun()
        {
            Write("main.sac", "call \"#nowhere\"");
            // Labels are not checked while loading: the error appears only when a call or the
            // entry jumps to a label that is missing.
            Assert.Throws<LabelNotFoundException>(() => Run(Path.Combine(dir, "main.sac")));
            Assert.Throws<LabelNotFoundException>(() => Run(Path.Combine(dir, "main.sac#nolabel")));
        }

        [Fact]
        public void ReferenceCyclesLoadOnce()
        {
            Write("a.sac", "!fref=main.sac", "#a", "output \"a\"");
            Write("main.sac", "!fref=a.sac", "call \"a.sac#a\"", "output \"main\"");
            // main and a reference each other, yet loading still ends, and the call prints "a"
            // once before "main".
            Assert.Equal(new[] { "a", "main" }, Run(Path.Combine(dir, "main.sac")));
        }
    }
}
