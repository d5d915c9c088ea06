/*
 * An assignment statement "name=expr". The text is split by SmartSplit into at most two parts: the
 * variable name, and an expression compiled against the block's nvn and svn. When run, the result
 * of the expression is stored with SetVar under that name.
 */
using System;
using ExprParser;
using PABCSystem;
using StmParser_implementation______;

namespace StmParser
{
    public sealed class ExprStm : StmBase
    {
        public string v_name;
        public IExpr Expression;
        
        public void EnsureVariableName()
        {
            if (string.IsNullOrEmpty(v_name))
                v_name = "";
        }
        
        public ExprStm (StmBlock sb, string text)
        {
            EnsureVariableName();
            string[] par = StmParser_implementation______.StmParser_implementation______.SmartSplit(text, '=', 2);
            v_name = par[0];
            Expression = OptExprWrapper.FromExpr(Expr.FromString(par[1]),sb.nvn,sb.svn);
        }
        
        protected internal ExprStm() => EnsureVariableName();
        
        public override Action<ExecutingContext> GetCalc()
        {
            return ec => ec.SetVar(v_name, Expression.Calc(ec.nvs, ec.svs));
        }
    }
}
