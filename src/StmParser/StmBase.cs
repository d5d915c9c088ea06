using System;
using System.Globalization;

namespace StmParser
{
    /// <summary>
    /// One statement of a script: a directive, an assignment or an operation.
    /// </summary>
    public abstract class StmBase
    {
        /// <summary>
        /// The block the statement belongs to, and the script that holds the block.
        /// </summary>
        public StmBlock bl;
        public Script scr;

        /// <summary>
        /// The statement's runtime action; null when it adds no runtime work.
        /// </summary>
        public abstract Action<ExecutingContext> GetCalc();

        /// <summary>
        /// s is the line's first word and par all of its words: "!..." is a directive, "name=expr"
        /// an assignment, anything else an operation.
        /// </summary>
        public static StmBase FromString(StmBlock sb, string s, string[] par)
        {
            StmBase res;
            if (s.StartsWith("!"))
                res = DrctStmBase.FromString(sb, s);
            else if (s.Contains("="))
                res = new ExprStm(sb, s);
            else
                res = OperStmBase.FromString(sb, par);
            res.bl = sb;
            res.scr = sb.scr;
            return res;
        }

        /// <summary>
        /// null gives "", a text is kept as it is, and a number is written in invariant form.
        /// </summary>
        public static string ObjToStr(object o)
        {
            if (o == null)
                return "";
            if (o is string s)
                return s;
            return ((double)o).ToString(CultureInfo.InvariantCulture);
        }
    }
}
