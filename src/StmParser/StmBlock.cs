using System;
using System.Collections.Generic;

namespace StmParser
{
    /// <summary>
    /// A run of statements that executes as one action, then goes on to next.
    /// </summary>
    public class StmBlock
    {
        public Script scr;
        public List<StmBase> stms = new List<StmBase>();

        /// <summary>
        /// Names of the numeric and text variables, handed to OptExprWrapper.FromExpr.
        /// </summary>
        public List<string> nvn = new List<string>();
        public List<string> svn = new List<string>();

        public StmBlock next;

        /// <summary>
        /// Full name of the file the block was read from.
        /// </summary>
        public string fname;

        /// <summary>
        /// The statements' actions combined by Seal.
        /// </summary>
        public Action<ExecutingContext> calc;

        public StmBlock(Script scr)
        {
            this.scr = scr;
        }

        public void Seal()
        {
            calc = null;
            foreach (var stm in stms)
                calc += stm.GetCalc();
        }
    }
}
