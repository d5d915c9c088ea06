/*
 * Loads a script file into ScriptRef.sbs as named blocks and also loads any files it references.
 * The caller must set ScriptRef and LoadedFiles. For "x=1, call #f, output x, return, #f, output
 * 2, return" in C:\s\a.sac, the keys are C:\s\a.sac, C:\s\a.sac#%0 and C:\s\a.sac#f, only the
 * first two linked by next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using StmParser;

namespace StmParser_implementation______
{
    // Loader
    public class ScriptLoader
    {
        public Script ScriptRef;

        public HashSet<string> LoadedFiles;
        
        public void InitializeLoader()
        {
        }
        
        public ScriptLoader() => InitializeLoader();
        
        // Loader
        public void LoadFile (StmBlock sb, string file)
        {
            // A file seen before is skipped, so files that reference each other load once; it is
            // marked before the existence check.
            if (!LoadedFiles.Add(file))
                return;
            var fi = new FileInfo(file);
            if (!fi.Exists)
                throw new RefFileNotFound(sb,fi.FullName);
            
            string fname = fi.FullName;
            var fs = fi.OpenRead();
            // The text is lowercased and '\r' removed before splitting on '\n', so labels and
            // keywords match in lowercase.
            var lines = PABCSystem_implementation______.PABCSystem_implementation______.Remove(new StreamReader(fs).ReadToEnd().ToLower(), new string[] { "\r" }).Split('\n');
            fs.Close();
            
            StmBlock sb1 = new StmBlock(ScriptRef);
            string c_label = fname;
            int i = 0;
            bool at_end = false;

            foreach (var ss in lines)
            {
                if (ss != "" )
                {
                    string st = StmParser_implementation______.SmartSplit(ss, ' ', 2)[0];
                    if (st.StartsWith("#")) //label
                    {
                        // '%' is kept for the keys of blocks that follow calls, so user labels
                        // cannot clash with them.
                        if (st.Contains("%"))
                            throw new InvalidLabelCharactersException(sb1,st,'%');
                        ScriptRef.sbs.Add(c_label, sb1);
                        sb1.fname = fname;
                        // After a return the new block is not linked, because nothing falls
                        // through into it; otherwise the old block's next leads into the label's
                        // block.
                        if (at_end) // no creating free block
                        {
                            sb1.Seal();
                            sb1 = new StmBlock(ScriptRef);
                        }
                        else // need free block to goto in on if error
                        {
                            sb1.next = new StmBlock(ScriptRef);
                            sb1.Seal();
                            sb1 = sb1.next;
                        }
                        c_label = fname + st;
                        at_end = false;
                    }
                    else if (st != "" && !at_end) //#returning block if no label
                    {
                        StmBase myst = StmBase.FromString(sb1, st, StmParser_implementation______.SmartSplit(ss, ' ', -1));
                        
                        sb1.stms.Add(myst);
                        // Referenced files load now, relative to this file's folder.
                        if (myst is IFileRefStm refs)
                            foreach (var r in refs.GetRefs())
                                LoadFile(sb1, Script.CombinePaths(fi.DirectoryName, StmBase.ObjToStr(r.GetRes())));
                        if (myst is ICallOper)
                        {
                            ScriptRef.sbs.Add(c_label, sb1);
                            sb1.next = new StmBlock(ScriptRef);
                            sb1.fname = fname;
                            sb1.Seal();
                            sb1 = sb1.next;
                            // Blocks after calls are keyed with the count i, so C:\s\a.sac#%0,
                            // C:\s\a.sac#%1 and so on are unique within the file.
                            c_label = fname + "#%" + i;
                            ++i;
                        }
                        else if (myst is OperReturn)
                            at_end = true;
                    }
                }
            }
            // The last open block is sealed and stored even when it holds no statements.
            sb1.Seal();
            ScriptRef.sbs.Add(c_label, sb1);
        }
    }
}
