/*
 * Convert walks a loaded Expr tree recursively and builds OptExprBase nodes. Along the way it
 * sorts each variable name into the numeric, text or other list. GetOptExprWrapper then sizes one
 * value array per list and hands the arrays to FixVarExprs. It runs the optimizing passes and
 * wraps the root by its result kind, with the node's combined action as the main calc procedure.
 * The arrays can only be sized after Convert has finished, because Convert adds names to the other
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExprParser;

namespace ExprParser_implementation______
{
    /// <summary>
    /// Turns a loaded Expr tree into an optimized, computable OptExprWrapper.
    /// </summary>
    public static class OptConverter
    {
        /// <summary>
        /// The functions a script can call, by their (lowercase) names.
        /// </summary>
        static readonly Dictionary<string, Func<OptExprBase[], OptExprBase>> Funcs = new Dictionary<string, Func<OptExprBase[], OptExprBase>>
        {
            { "deflynum", par => new OptFunc_DeflyNum(par, null) },
        };

        static OptExprBase Convert(Expr e, List<string> nn, List<string> ns, List<string> no)
        {
            // The local function passes the same three lists down, so every nested node appends to
            // one shared no.
            OptExprBase conv(Expr a) => Convert(a, nn, ns, no);
            switch (e)
            {
                case NLiteralExpr n:
                    return new OptNLiteralExpr(n.val);
                case SLiteralExpr s:
                    return new OptSLiteralExpr(s.val);
                case VarExpr v:
                    // "null" is checked before the name lists, so it is always the null literal,
                    // even when it is declared as a variable.
                    if (v.name == "null")
                        return new OptNullLiteralExpr();
                    if (nn.Contains(v.name))
                        return new UnOptNVarExpr(v.name);
                    if (ns.Contains(v.name))
                        return new UnOptSVarExpr(v.name);
                    // Any undeclared name becomes an other variable and is added once; "missing+1"
                    // adds "missing".
                    if (!no.Contains(v.name))
                        no.Add(v.name);
                    return new UnOptOVarExpr(v.name);
                case PlusExpr p:
                    return new OptOPlusExpr { Positive = p.Positive.ConvertAll(conv), Negative = p.Negative.ConvertAll(conv) };
                case MltExpr m:
                    return new OptOMltExpr { Positive = m.Positive.ConvertAll(conv), Negative = m.Negative.ConvertAll(conv) };
                case PowExpr w:
                    return new OptOPowExpr { Positive = w.Positive.ConvertAll(conv) };
                default:
                    // Any Expr kind not matched above ends here, and the cast throws
                    // InvalidCastException if it is not a FuncExpr.
                    var f = (FuncExpr)e;
                    Func<OptExprBase[], OptExprBase> make;
                    // The lookup uses the dictionary's default, case-sensitive comparer.
                    if (!Funcs.TryGetValue(f.name, out make))
                        throw new ExprCompilingException(string.Format("Undefined function name \"{0}\"", f.name));
                    // All arguments are converted before the function node is built.
                    return make(f.Arguments.Select(conv).ToArray());
            }
        }

        public static OptExprWrapper GetOptExprWrapper(Expr e, List<string> n_vars_names, List<string> s_vars_names)
        {
            // These copies keep Convert's additions out of the caller's lists.
            var nn = new List<string>(n_vars_names);
            var ns = new List<string>(s_vars_names);
            var no = new List<string>();
            var main = Convert(e, nn, ns, no);
            var sn = new double[nn.Count];
            var ss = new string[ns.Count];
            var so = new object[no.Count];
            main = main.FixVarExprs(sn, ss, so, nn, ns, no) as OptExprBase;
            // Openup runs between two Optimize passes, so whatever it opens gets another
            // optimizing pass.
            main = main.Optimize().Openup().Optimize() as OptExprBase;

            OptExprWrapper res;
            // The wrapper is picked by the root's base class: number, then text, then object; the
            // as cast gives null for any other root.
            if (main is OptNExprBase num)
                res = new OptNExprWrapper(num);
            else if (main is OptSExprBase str)
                res = new OptSExprWrapper(str);
            else
                res = new OptOExprWrapper(main as OptOExprBase);
            res.n_vars_names = nn;
            res.s_vars_names = ns;
            res.o_vars_names = no;
            res.n_vars = sn;
            res.s_vars = ss;
            res.o_vars = so;
            var calc = main.GetCalc();
            // A null action leaves MainCalcProc unset.
            if (calc != null)
                res.MainCalcProc = new CalcProcedure(calc);
            return res;
        }
    }
}
