/*
 * Represents a sum whose terms may turn out to be numbers or text: Positive terms are added and
 * Negative terms subtracted. Optimize settles the kind where the static node types allow it,
 * handing the terms to a text concatenation node or to a purely numeric sum. Otherwise it keeps
 * this node, and the choice is made once values exist. At run time Calc either concatenates or
 * adds, depending on whether any term produced a string. In both paths, subtraction involving text
 * raises CannotSubStringExprException.
 */
using PABCSystem;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ExprParser
{
    public class OptOPlusExpr : OptOExprBase, IOptPlusExpr
        /*[  a + b + (d + r)]- ([c] + [f + (g+d)])*/
    {
        public List<OptExprBase> Positive;
        public List<OptExprBase> Negative;

        public void InitTerms()
        {
            Positive = new();
            Negative = new();
        }

        public OptOPlusExpr()
        {
            InitTerms();
        }

        public IEnumerable<OptExprBase> GetPositive()
        {
            return Positive;
        }

        public IEnumerable<OptExprBase> GetNegative()
        {
            return Negative;
        }
        /// <summary>
        /// Passes the same arguments to each term and stores the node it returns in its place.
        /// </summary>
        public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, List<string> nn, List<string> ns, List<string> no)
        {
            int n = Positive.Count - 1;
            for (int i = 0; i <= n; i++)
                Positive[i] = Positive[i].FixVarExprs(sn, ss, so, nn, ns, no) as OptExprBase;
            int n2 = Negative.Count - 1;
            for (int i = 0; i <= n2; i++)
                Negative[i] = Negative[i].FixVarExprs(sn, ss, so, nn, ns, no) as OptExprBase;

            return this;
        }

        /// <summary>
        /// Opens the positive terms in place and returns this node; no nested lists are spliced
        /// here, and the negative terms are left as they are.
        /// </summary>
        public override IOptExpr Openup()
        {
            int n = Positive.Count - 1;
            for (int i = 0; i <= n; i++)
                Positive[i] = Positive[i].Openup() as OptExprBase;
            return this;
        }

        /// <summary>
        /// A term counts as text only by its static node type, OptSExprBase, not by a value it
        /// might produce.
        /// </summary>
        public bool IsStringNegativeTerm(OptExprBase a)
        {
            return a is OptSExprBase;
        }

        public bool IsStringPositiveTerm(OptExprBase a)
        {
            return a is OptSExprBase;
        }

        /// <summary>
        /// Turns a literal into a text literal: a double is formatted with NumFormat and null
        /// becomes the empty string; non-literal terms come back unchanged.
        /// </summary>
        public OptExprBase ConvertLiteralToString(OptExprBase a)
        {
            if (a is IOptLiteralExpr)
            {
                var obj = a.GetRes();
                if (obj is double d) obj = d.ToString(NumFormat);
                else if (obj is null) obj = "";
                return new OptSLiteralExpr(obj as string);
            }
            return a;
        }

        /// <summary>
        /// Numeric means an OptNExprBase node; the two As casts below are only used after every
        /// term has passed this test.
        /// </summary>
        public bool IsNumericTerm(OptExprBase a)
        {
            return (a is OptNExprBase);
        }

        public OptNExprBase AsNumericPositive(OptExprBase a)
        {
            return a as OptNExprBase;
        }

        public OptNExprBase AsNumericNegative(OptExprBase a)
        {
            return a as OptNExprBase;
        }

        public override IOptExpr Optimize()
        {
            // Children are optimized, flattened and optimized again before their node types are
            // inspected, so the checks below see their simplest forms.
            int n = Positive.Count - 1;
            for (int i = 0; i <= n; i++)
                Positive[i] = Positive[i].Optimize().Openup().Optimize() as OptExprBase;
            int n2 = Negative.Count - 1;
            for (int i = 0; i <= n2; i++)
                Negative[i] = Negative[i].Optimize().Openup().Optimize() as OptExprBase;
            // Text cannot be subtracted, so a text-typed negative term throws, and so does any
            // negative term alongside a text-typed positive one.
            if(Negative.Any(IsStringNegativeTerm))
                throw new CannotSubStringExprException(this, Negative);
            if(Positive.Any(IsStringPositiveTerm))
            {
                if (Negative.Any())
                    throw new CannotSubStringExprException(this, Negative);
                else
                {
                    // Text present and nothing subtracted makes this a concatenation; numeric
                    // literals become text through NumFormat first, and the new node is optimized
                    // further.
                    var res = new OptSOPlusExpr();
                    res.Positive = Positive.ConvertAll(ConvertLiteralToString);
                    return res.Optimize();
                }
            }

            var allExprs = Positive.Concat(Negative);

            // All numeric: the lists move to a numeric sum node that is optimized there. A mix
            // that is neither all numeric nor known to be text keeps this node and is settled in
            // Calc.
            if (allExprs.All(IsNumericTerm))
            {
                var res = new OptNNPlusExpr();
                res.Positive = Positive.ConvertAll(AsNumericPositive);
                res.Negative = Negative.ConvertAll(AsNumericNegative);
                return res.Optimize();
            }
            else return this;
        }

        /// <summary>
        /// Tests the computed value rather than the node type.
        /// </summary>
        public bool IsStringResult(OptExprBase a)
        {
            return a.GetRes() is string;
        }
       
        /// <summary>
        /// Decides by the values the children already computed, which GetCalc arranges by running
        /// their calculations first.
        /// </summary>
        internal void Calc()
        {
            // Any string result makes the whole sum text: a non-empty negative list then throws,
            // and positive values are joined, null results skipped and doubles formatted with
            // NumFormat.
            if(Positive.Concat(Negative).Any(a=>a.GetRes() is string))
            {
                if(Negative.Any())
                    throw new CannotSubStringExprException(this, Negative);
                var sb = new StringBuilder();
                int n = Positive.Count - 1;
                for (int i = 0; i <= n; i++)
                {
                    var obj = Positive[i].GetRes();
                    if (obj is not null)
                        if (obj is double d) sb.AppendCustomized(d.ToString(NumFormat));
                        else sb.AppendCustomized(obj as string);
                }
                res = sb.ToString();
            }
            else
            {
                // Numeric path: null results are skipped, so they count as 0; e.g. positives 2,
                // null, 3 with negative 1 give 4.
                double t = 0;
                int n = Positive.Count - 1;
                for (int i = 0; i <= n; i++)
                {
                    var r = Positive[i].GetRes();
                    if (r is not null)
                        t += (double)r;
                }
                int n2 = Negative.Count - 1;
                for (int i = 0; i <= n2; i++)
                {
                    var r = Negative[i].GetRes();
                    if (r is not null)
                        t -= (double)r;
                }
                res = t;
            }
            
        }
        /// <summary>
        /// Chains every term's calculation, Positive then Negative, before this node's Calc so the
        /// values it reads are current.
        /// </summary>
        public override Action GetCalc()
        {
            Action res = null;
            foreach (var e in Positive.Concat(Negative))
                res += e.GetCalc();

            res += Calc;
            return res;
        }
        /// <summary>
        /// Prints as ( [added]-[subtracted] ), each list joined by +.
        /// </summary>
        public override string ToString()
        {
            return $"( [{Positive.JoinIntoString("+")}]-[{Negative.JoinIntoString("+")}] )";
        }
        
    }
}
