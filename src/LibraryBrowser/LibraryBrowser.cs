/*
 * Presents a folder tree of scripts as a console menu and starts the script the user picks. Lib's
 * constructor walks the folders recursively from "lib". A folder holding main.sac becomes a
 * ScriptFile, and any other folder becomes a nested Lib whose root points back to its parent.
 * AskUser draws one level and reads input until it gets a valid id or name. It returns that
 * sub-library, script or root as an object and leaves the caller to go on from there.
 * StatusLineWriter keeps the row just below the menu so that error messages can be wiped there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PABCSystem;
using StmParser;
using StmParser_implementation______;
using ScriptExecutor;

namespace LibraryBrowser
{
    public class ScriptFile
    {
        /// <summary>
        /// Full path of the script's folder; Start appends \main.sac to it.
        /// </summary>
        internal string path;
        internal string name;

        /// <summary>
        /// Turns a null path or name into an empty string; the file constructor overwrites both
        /// afterwards.
        /// </summary>
        public void InitializeFile()
        {
            if (string.IsNullOrEmpty(path))
                path = "";
            if (string.IsNullOrEmpty(name))
                name = "";
        }

        internal void Start()
        {
            // The form's constructor runs the form's message loop and returns only once the form
            // closes, so Halt then ends the program.
            new ScriptExecutionForm(path + @"\main.sac");
            PABCSystem.PABCSystem.Halt();
        }
        internal ScriptFile (string fname)
        {
            InitializeFile();
            var fi = new FileInfo(fname);
            path = fi.FullName;
            name = fi.Name;
        }
        protected internal ScriptFile() => InitializeFile();
    }
    
    public class StatusLineWriter
    {
        /// <summary>
        /// First row below the menu; AskUser computes it while drawing.
        /// </summary>
        public int CursorRow;

        public void InitializeWriter()
        {
        }

        public void ClearLine()
        {
            Console.SetCursorPosition(0, CursorRow);
            // Writes (Program.WH - CursorRow) * Program.WW - 1 spaces starting at that row, then
            // moves the cursor back so the next message starts there.
            PABCSystem.PABCSystem.Write(new string(' ', (Program.WH - CursorRow) * Program.WW - 1));
            Console.SetCursorPosition(0, CursorRow);
        }

        public StatusLineWriter() => InitializeWriter();
    }

    public class LibNameMatcher
    {
        public string Answer;

        public void InitializeMatcher()
        {
            if (string.IsNullOrEmpty(Answer))
                Answer = "";
        }

        public bool MatchesScript(ScriptFile script)
        {
            // AskUser lowercases Answer and this side is lowercased too, so matching ignores case;
            // callers take the first match.
            return script.name.ToLower() == Answer;
        }

        public bool MatchesLib(Lib lib)
        {
            return lib.name.ToLower() == Answer;
        }

        public LibNameMatcher() => InitializeMatcher();
    }
    
    public class Lib
    {
        internal string path;
        internal string name;
        internal Lib root;
        internal List<Lib> SubLibs;
        internal List<ScriptFile> Scripts;

        public void InitializeLib()
        {
            if (string.IsNullOrEmpty(path))
                path = "";
            if (string.IsNullOrEmpty(name))
                name = "";
            SubLibs = new List<Lib>();
            Scripts = new List<ScriptFile>();
        }

        /// <summary>
        /// Ids run from 0 over the sub-libraries, then on over the scripts. Example: 2
        /// sub-libraries and 3 scripts give ids 0-1 and 2-4, with -1 for root.
        /// </summary>
        internal object AskUser()
        {
            object res = null;
            var status_line = new StatusLineWriter();
            Console.Clear();
            PABCSystem.PABCSystem.Writeln(string.Format("Lib \"{0}\"", name));
            if (root != null)
            {
                PABCSystem.PABCSystem.Writeln(string.Format("Root: \"{0}\"", root.name));
            }
            PABCSystem.PABCSystem.Write(new string('=', Program.WW));

            // Counts the rows already used: the name line and the '=' line, plus one for the root
            // line. Each section adds its own rows. For root, 2 sub-libraries and 1 script: 3 + 3
            // + 3 + 2 + 1 = 12.
            status_line.CursorRow = root != null ? 3 : 2;
            // True while no section has been listed; it decides whether a '-' separator comes
            // before the next section and whether the closing '=' line is drawn.
            bool need_line = true;

            if (SubLibs.Count > 0)
            {
                PABCSystem.PABCSystem.Writeln("SubLibs:");
                foreach (var itm in SubLibs.Select((v, i) => new { v = v, i = i }))
                    PABCSystem.PABCSystem.Writeln(string.Format("{0} : {1}", itm.i, itm.v.name));
                status_line.CursorRow += 1 + SubLibs.Count;
                need_line = false;
            }
            if (Scripts.Count > 0)
            {
                if (!need_line)
                {
                    PABCSystem.PABCSystem.Write(new string('-', Program.WW));
                }
                PABCSystem.PABCSystem.Writeln("Scripts:");
                foreach (var itm in Scripts.Select((v, i) => new { v = v, i = i }))
                    PABCSystem.PABCSystem.Writeln(string.Format("{0} : {1}", itm.i + SubLibs.Count, itm.v.name));
                status_line.CursorRow += Scripts.Count + (!need_line ? 2 : 1);
                need_line = false;
            }
            if (root != null)
            {
                if (!need_line)
                {
                    PABCSystem.PABCSystem.Write(new string('-', Program.WW));
                }
                PABCSystem.PABCSystem.Writeln("-1/back : Go to root");
                status_line.CursorRow += (!need_line ? 2 : 1);
                need_line = false;
            }
            if (!need_line)
            {
                PABCSystem.PABCSystem.Write(new string('=', Program.WW));
                status_line.CursorRow += 1;
            }

            while (true)
            {
                var lib_query = new LibNameMatcher();
                lib_query.Answer = PABCSystem.PABCSystem.ReadlnString("Enter name or id : ").ToLower();
                int a_id = 0;
                
                // Input that parses as a number is taken as an id, so an item whose name is a
                // number can be chosen only by its id.
                if (PABCSystem.PABCSystem.TryStrToInt(lib_query.Answer, ref a_id))
                {
                    // -1 passes this check even when there is no root, in which case res stays
                    // null and null is returned.
                    if (a_id < -1 || a_id >= SubLibs.Count + Scripts.Count)
                    {
                        status_line.ClearLine();
                        PABCSystem.PABCSystem.Writeln(string.Format("id #{0} is out of posible range", a_id));
                    }
                    else
                    {
                        if (a_id == -1)
                            res = root;
                        else if (a_id < SubLibs.Count)
                            res = SubLibs[a_id];
                        else
                            res = Scripts[a_id - SubLibs.Count];

                        break;
                    }
                }
                else
                {
                    // With no root, "back" leaves res null, so it is then looked up as an ordinary
                    // name.
                    if (lib_query.Answer == "back")
                        res = root;
                    if (res == null)
                        res = SubLibs.Where(lib_query.MatchesLib).FirstOrDefault();
                    if (res == null)
                        res = Scripts.Where(lib_query.MatchesScript).FirstOrDefault();
                    if (res == null)
                    {
                        // Wipes the old prompt and message under the menu before printing the
                        // error; the loop then prompts again.
                        status_line.ClearLine();
                        PABCSystem.PABCSystem.Writeln(string.Format("\"{0}\" is not defined", lib_query.Answer));
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// A folder holding main.sac counts as a script, and any other folder as a sub-library,
        /// read recursively. The name is lowercase, as Start opens it.
        /// </summary>
        internal Lib(string dir = "lib", Lib root = null)
        {
            InitializeLib();
            path = dir;
            name = Path.GetFileName(dir);
            this.root = root;
            // Recursion stops at folders with no sub-folders; each nested Lib gets this one as its
            // root.
            foreach (var sub_dir in Directory.EnumerateDirectories(dir))
            {
                if (File.Exists(sub_dir + @"\main.sac"))
                    Scripts.Add(new ScriptFile(sub_dir));
                else
                    SubLibs.Add(new Lib(sub_dir, this));
            }
            // The lists do not grow after loading, so their capacity is trimmed to their counts.
            SubLibs.Capacity = SubLibs.Count;
            Scripts.Capacity = Scripts.Count;
        }

        internal string Name { get => name; set => name = value; }
        internal Lib Root { get => root; set => root = value; }
        internal List<Lib> SubLibList { get => SubLibs; set => SubLibs = value; }
        internal List<ScriptFile> ScriptList { get => Scripts; set => Scripts = value; }
    }
}
