/*
 * Parses directive text of the form "name=value". The part before the first '=' picks the
 * directive, only !fref is known, and its value is split on commas. Directives do nothing when
 * run, so GetCalc returns null.
 */
using System;
using StmParser_implementation______;

namespace StmParser
{
    // Directive stm
    public abstract class DrctStmBase : StmBase
    {
        public void InitializeDirective()
        {
        }
        
        public DrctStmBase() => InitializeDirective();
        
        public static DrctStmBase FromString(StmBlock sb, string text)
        {
            string[] par = text.Split(new[] { '=' }, 2);
            if (par[0] == "!fref") // Static reference
                return new DrctFRef(par[1].Split(','));
            throw new UndefinedDirectiveNameException(sb, text);
        }
        
        public override Action<ExecutingContext> GetCalc()
        {
            return null;
        }
    }
}
