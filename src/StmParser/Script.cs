using System.Collections.Generic;
using System.IO;
using StmParser_implementation______;

namespace StmParser
{
    public delegate void SuspendCallback();

    public delegate void OutputCallback(string text);

    public delegate void HaltCallback();

    /// <summary>
    /// A loaded script: its blocks keyed by "fullpath" or "fullpath#label", with the files it
    /// references.
    /// </summary>
    public class Script
    {
        public Dictionary<string, StmBlock> sbs = new Dictionary<string, StmBlock>();

        /// <summary>
        /// Raised by output, by susp before it suspends, and when execution ends.
        /// </summary>
        public OutputCallback otp;
        public SuspendCallback susp_called;
        public HaltCallback stopped;

        public Script(string fname)
        {
            var loader = new ScriptLoader { ScriptRef = this, LoadedFiles = new HashSet<string>() };
            loader.LoadFile(null, new FileInfo(fname).FullName);
        }

        /// <summary>
        /// path relative to dir, as a full name, the form the loader keys blocks by.
        /// </summary>
        public static string CombinePaths(string dir, string path)
        {
            return new FileInfo(Path.Combine(dir, path)).FullName;
        }

        /// <summary>
        /// Runs from "file" or "file#label" until the chain of blocks and the call stack are both
        /// done, then raises stopped.
        /// </summary>
        public void Execute(string entry_point)
        {
            string[] par = StmParser_implementation______.StmParser_implementation______.SmartSplit(entry_point, '#', 2);
            string key = new FileInfo(par[0]).FullName + (par.Length > 1 ? "#" + par[1] : "");
            var ec = new ExecutingContext(this);
            if (!sbs.TryGetValue(key, out ec.curr))
                throw new LabelNotFoundException(this, key);
            while (ec.curr != null || ec.calls.Count > 0)
            {
                if (ec.curr == null)
                {
                    ec.curr = ec.calls.Pop();
                    continue;
                }
                var sb = ec.curr;
                ec.jcc = false;
                if (sb.calc != null)
                    sb.calc(ec);
                if (!ec.jcc)
                    ec.curr = sb.next;
            }
            if (stopped != null)
                stopped();
        }
    }
}
