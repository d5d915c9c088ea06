/*
 * Holds the file names of a "!fref" directive. GetRefs turns each name into a string-literal
 * expression, which ScriptLoader evaluates and loads relative to the referring file.
 */
using System.Collections.Generic;
using System.Linq;
using ExprParser;
using StmParser_implementation______;
using PABCSystem;


namespace StmParser
{
    // Refs to aplication libs
    public class DrctFRef : DrctStmBase, IFileRefStm
    {
        public string[] FileNames;
        
        public void InitializeFileRef()
        {
        }

        public DrctFRef (string[] par)
        {
            InitializeFileRef();
            FileNames = par;
        }
        
        public IEnumerable<OptExprBase> GetRefs()
        {
            return from a in FileNames select new OptSLiteralExpr(a);
        }
        
        protected internal DrctFRef() => InitializeFileRef();
    }
}
