/*
 * Represents a concatenation of Positive terms, where each term may yield text, a number or null.
 * Optimize first simplifies the children and then joins literal terms at build time. It joins
 * either all of them into one text literal, or adjacent runs of them with the other terms kept in
 * place, since order matters for concatenation. When every term is text-typed or literal, the work
 * goes to OptSSPlusExpr instead. At run time GetCalc runs each term's calculation and then Calc,
 * which appends the values in order.
 */
using PABCSystem;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ExprParser
{
    public class OptSOPlusExpr : OptSExprBase, IOptPlusExpr
    {
        public List<OptExprBase> Positive;

        /// <summary>
        /// Called by the constructor so a new node starts with an empty list.
        /// </summary>
        public void InitPositive() => Positive = new();

        public OptSOPlusExpr()
        {
            InitPositive();
        }

        public bool IsLiteral(OptExprBase a)
        {
            return a is IOptLiteralExpr;
        }
        /// <summary>
        /// Same test as the one written inline in Optimize to choose the OptSSPlusExpr path.
        /// </summary>
        public bool IsFoldable(OptExprBase a)
        {
            return a is OptSExprBase or IOptLiteralExpr;
        }
        /// <summary>
        /// Text-typed terms are returned as they are; any other term becomes a text literal from
        /// its current GetRes value. A double is formatted with NumFormat, and anything else, null
        /// included, becomes the text null, whereas Calc skips null values.
        /// </summary>
        public OptSExprBase ToStringExpr(OptExprBase a)
        {
            if (a is OptSExprBase os) return os;
            else
            {
                var obj = a.GetRes();
                if (obj is double d) return new OptSLiteralExpr(d.ToString(NumFormat));
                else return new OptSLiteralExpr("null");
            }
        }
        public override IOptExpr Optimize()
        {
            #region 1. Всех детей оптимизируем
            // Children are optimized, flattened and optimized again; cnt then counts the literal
            // terms.
            int n = Positive.Count - 1;
            for (int i = 0; i <= n; i++)
                Positive[i] = Positive[i].Optimize().Openup().Optimize() as OptExprBase;
            int cnt = Positive.Count(a => a is IOptLiteralExpr);
            #endregion
            IOptExpr res;

            // All literal: the concatenation happens now, e.g. "a", "b" and "c" become one literal
            // "abc".
            if (cnt == Positive.Count)
            {
                #region 2. Все подвыражения - терминалы, выполняем операцию конкатенации и возвращаем один терминал-OptSLiteralExpr
                var sb = new StringBuilder();
                foreach (var e in Positive) sb.AppendCustomized(ToStringExpr(e).res);
                res = new OptSLiteralExpr(sb.ToString());
                #endregion
            }
            else if (Positive.All(a => a is OptSExprBase or IOptLiteralExpr))
            {
                // Every term is already text or a literal, so each is converted with ToStringExpr
                // and the list goes to OptSSPlusExpr, whose Optimize result is returned.
                res = new OptSSPlusExpr
                {
                    Positive = Positive.ConvertAll(ToStringExpr)
                }.Optimize();
            }
            else if (cnt < 2) res = this;
            else
            {
                #region 3. Выделяем подмножество операторов-терминалов и выполняем их свертку в новомый OptSPlusExpr
                // Reached with at least two literals among terms that are neither text-typed nor
                // literal. Adjacent literals merge and the rest keep their order; e.g. "a", "b",
                // n, "c" becomes "ab", n, "c".
                var t = new OptSOPlusExpr();
                var sb = new StringBuilder();
                // flag is true while a run of literals is being collected in sb.
                bool flag = false;
                foreach (var e in Positive)
                {
                    if (e is IOptLiteralExpr)
                    {
                        flag = true;
                        sb.AppendCustomized(ToStringExpr(e).res);
                    }
                    else if (flag)
                    {
                        flag = false;
                        // A run whose text is empty adds no term.
                        if (sb.Length != 0) t.Positive.Add(new OptSLiteralExpr(sb.ToString()));
                        sb.Clear();
                        t.Positive.Add(e);
                    }
                    else
                        t.Positive.Add(e);
                }
                // Flushes a run that reaches the end of the list.
                if (flag)
                {
                    if (sb.Length != 0) t.Positive.Add(new OptSLiteralExpr(sb.ToString()));
                    sb.Clear();
                }
                res = t;
                #endregion
            }
            return res;
        }
        public IEnumerable<OptExprBase> GetPositive()
        {
            return Positive;
        }
        /// <summary>
        /// A concatenation subtracts nothing, so the negative side is always empty.
        /// </summary>
        public IEnumerable<OptExprBase> GetNegative()
        {
            return Enumerable.Empty<OptExprBase>();
        }
        /// <summary>
        /// Passes the same arguments to each term and stores the node it returns in its place.
        /// </summary>
        public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, List<string> nn, List<string> ns, List<string> no)
        {
            int n = Positive.Count - 1;
            for (int i = 0; i <= n; i++)
                Positive[i] = Positive[i].FixVarExprs(sn, ss, so, nn, ns, no) as OptExprBase;
            return this;
        }

        public override IOptExpr Openup()
        {
            #region 1. Всех детей оптимизируем
            int n = Positive.Count - 1;
            for (int i = 0; i <= n; i++)
                Positive[i] = Positive[i].Openup() as OptExprBase;
            #endregion
            IOptExpr res;
            // Only one level is spliced in; children were flattened first, so their own lists are
            // already flat. Only text sums are spliced: a numeric sum such as (1-y) is computed
            // first and then joined.
            if (Positive.Any(a => a is OptSExprBase and IOptPlusExpr))
            {
                #region 2. Детей, которые сами все плюсики раскрыв в список,  добавляем в этот список
                // Spliced terms are inserted where the nested sum stood, keeping concatenation
                // order; e.g. a + (b + c) + d becomes a, b, c, d.
                var t = new OptSOPlusExpr();
                foreach (var e in Positive)
                    if (e is OptSExprBase and IOptPlusExpr pe)
                        t.Positive.AddRange(pe.GetPositive());
                    else
                        t.Positive.Add(e);
                res = t;
                #endregion
            }
            else res = this;
            return res;
        }
        /// <summary>
        /// Reads each term's already computed value; null values add nothing and doubles are
        /// formatted with NumFormat.
        /// </summary>
        internal void Calc()
        {
            var sb = new StringBuilder();
            int n = Positive.Count - 1;
            for (int i = 0; i <= n; i++)
            {
                var obj = Positive[i].GetRes();
                if(obj is not null) 
                    if (obj is double d) sb.AppendCustomized(d.ToString(NumFormat));
                    else sb.AppendCustomized(obj as string);
            }
            res = sb.ToString();
        }
        /// <summary>
        /// Chains each term's calculation before this node's Calc so the values it reads are
        /// current.
        /// </summary>
        public override Action GetCalc()
        {
            Action res = null;
            foreach (var e in Positive)
                res += e.GetCalc();

            res += Calc;
            return res;
        }
        /// <summary>
        /// Prints the terms joined by + inside square brackets.
        /// </summary>
        public override string ToString()
        {
            return $"[ {Positive.JoinIntoString("+")} ]";
        }
    }
}
