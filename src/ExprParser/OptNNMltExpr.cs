/*
 * Represents a numeric product in which every factor in Positive multiplies the result and every
 * factor in Negative divides it. Optimize folds literal factors into one constant, and Openup
 * splices nested products into this one. Both first write the rewritten children back into this
 * node's lists, then return either this node or a new one. For evaluation, GetCalc chains each
 * child's calculation ahead of this node's Calc, which reads the children's res values, so the
 * children have to be computed first.
 */
using PABCSystem;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ExprParser
{
    public class OptNNMltExpr : OptNExprBase, IOptMltExpr
    {
        /// <summary>
        /// Factors that multiply the result; an empty list contributes 1.
        /// </summary>
        public List<OptNExprBase> Positive;
        /// <summary>
        /// Divisors; when Openup finds a nested product here, it swaps that product's two lists.
        /// </summary>
        public List<OptNExprBase> Negative;

        /// <summary>
        /// Replaces both lists with new empty ones; the constructor calls it so a new node starts
        /// with empty, non-null lists.
        /// </summary>
        public void InitFactors()
        {
            Positive = new();
            Negative = new();
        }

        public OptNNMltExpr()
        {
            InitFactors();
        }

        public override IOptExpr Optimize()
        {
            #region 1. Всех детей оптимизируем
            // Each child is optimized, flattened and optimized again, so literals brought up by
            // flattening can still fold in the second pass.
            int n = Positive.Count - 1;
            for (int i = 0; i <= n; i++)
                Positive[i] = Positive[i].Optimize().Openup().Optimize() as OptNExprBase;
            int n2 = Negative.Count - 1;
            for (int i = 0; i <= n2; i++)
                Negative[i] = Negative[i].Optimize().Openup().Optimize() as OptNExprBase;
            var allExprs = Positive.Concat(Negative);
            // Counts the literal children across both lists to choose one of the three cases
            // below.
            var count = allExprs.Count(a => a is IOptLiteralExpr);
            #endregion
            IOptExpr res;
            // All literals: fold to one constant. Fewer than two literals: nothing to merge, so
            // this node is returned. Otherwise the literals are merged and the other factors kept.
            // With no factors at all, the count and the total are both 0, so the result is the
            // literal 1.
            if (count == Positive.Count + Negative.Count)
            {
                #region 2. Все подвыражения - терминалы, выполняем операцию и возвращаем один терминал-OptNLiteralExpr
                // Starts from 1 so an empty Positive list stays neutral; e.g. [2,3]/[4] gives
                // 2*3/4 = 1.5.
                var t = new OptNLiteralExpr(1);
                foreach (var e in Positive)
                    t.res *= e.res;
                foreach (var e in Negative)
                    t.res /= e.res;
                res = t;
                #endregion
            }
            else if (count < 2) res = this;
            else
            {
                #region 3. Выделяем подмножество операторов-терминалов и выполняем их свертку в новомый OptNMltExpr
                var t = new OptNNMltExpr();
                // Literal factors collapse into sqe while non-literals keep their order; e.g.
                // [2,x,3]/[4] becomes [x,1.5].
                double sqe = 1;
                foreach (var e in Positive)
                {
                    if (e is IOptLiteralExpr)
                        sqe *= e.res;
                    else
                        t.Positive.Add(e);
                }
                foreach (var e in Negative)
                { 
                    if (e is IOptLiteralExpr)
                        sqe /= e.res;
                    else
                        t.Negative.Add(e);
                }
                // A combined factor of exactly 1 is dropped, so [2,x]/[2] becomes [x]; any other
                // constant is appended last as a multiplier.
                if(sqe != 1)
                    t.Positive.Add(new OptNLiteralExpr(sqe));
                res = t;
                #endregion
            }
            return res;
        }

        public bool AnyNegative()
        {
            return Negative.Any();
        }

        /// <summary>
        /// Exposes the factors typed as OptExprBase for callers that work through IOptMltExpr.
        /// </summary>
        public IEnumerable<OptExprBase> GetPositive()
        {
            return Positive.Select(a=>a as OptExprBase);
        }

        public IEnumerable<OptExprBase> GetNegative()
        {
            return Negative.Select(a => a as OptExprBase);
        }
        /// <summary>
        /// Passes the same arguments to each child and stores whatever node the child returns in
        /// its place; this node itself is kept.
        /// </summary>
        public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, List<string> nn, List<string> ns, List<string> no)
        {
            int n = Positive.Count - 1;
            for (int i = 0; i <= n; i++)
                Positive[i] = Positive[i].FixVarExprs(sn, ss, so, nn, ns, no) as OptNExprBase;
            int n2 = Negative.Count - 1;
            for (int i = 0; i <= n2; i++)
                Negative[i] = Negative[i].FixVarExprs(sn, ss, so, nn, ns, no) as OptNExprBase;

            return this;
        }

        /// <summary>
        /// Children are opened first, so any nested product is already flat and only one level
        /// needs splicing here.
        /// </summary>
        public override IOptExpr Openup()
        {
            #region 1. Всех детей оптимизируем
            int n = Positive.Count - 1;
            for (int i = 0; i <= n; i++)
                Positive[i] = Positive[i].Openup() as OptNExprBase;
            int n2 = Negative.Count - 1;
            for (int i = 0; i <= n2; i++)
                Negative[i] = Negative[i].Openup() as OptNExprBase;
            #endregion
            IOptExpr res;
            var b = Positive.Concat(Negative);
            if (b.Any(a => a is IOptMltExpr))
            {
                #region 2. Детей, которые сами все плюсики раскрыв в список,  добавляем в этот список
                // Builds a new node rather than editing this one's lists.
                var t = new OptNNMltExpr();
                foreach (var e in Positive)
                    if (e is OptNNMltExpr pe)//pe.Positive - умножает, pe.Negative - делит
                    {
                        t.Positive.AddRange(pe.Positive);
                        t.Negative.AddRange(pe.Negative);
                    }
                    else
                        t.Positive.Add(e);
                // A divided product has its roles swapped: a/(b/c) becomes [a,c]/[b].
                foreach (var e in Negative)
                    if (e is OptNNMltExpr pe)
                    {
                        t.Negative.AddRange(pe.Positive);
                        t.Positive.AddRange(pe.Negative);
                    }
                    else
                        t.Negative.Add(e);
                res = t;
                #endregion
            }
            else res = this;

            return res;
        }
        /// <summary>
        /// Needs every child's res computed beforehand; e.g. 6 and 2 in Positive and 4 in Negative
        /// give 6*2/4 = 3.
        /// </summary>
        internal void Calc()
        {
            res = 1;
            int n = Positive.Count - 1;
            for (int i = 0; i <= n; i++)
                res *= Positive[i].res;
            int n2 = Negative.Count - 1;
            for (int i = 0; i <= n2; i++)
                res /= Negative[i].res;
        }
        /// <summary>
        /// Builds a multicast delegate that runs each child's calculation, Positive then Negative,
        /// and this node's Calc last, so the res values it reads are ready.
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
        /// Prints as ( [factors]/[divisors] ), with each list joined by *.
        /// </summary>
        public override string ToString()
        {
            return $"( [{Positive.JoinIntoString("*")}]/[{Negative.JoinIntoString("*")}] )";
        }
    }

}
