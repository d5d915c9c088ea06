using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ExprParser;
using PABCImpl = PABCSystem_implementation______.PABCSystem_implementation______;

namespace ExprParser_implementation______
{
    /// <summary>
    /// The parser's helpers. Indices are 1-based and inclusive, as in Expr.FromString.
    /// </summary>
    public static class ExprParser_implementation______
    {
        /// <summary>
        /// Index of the next ch from index from on, skipping nested (...) and "..."; past the end
        /// (text.Length + 1) when there is none.
        /// </summary>
        public static int FindNext(string text, int from, char ch)
        {
            int i = from;
            while (i <= text.Length)
            {
                char c = text[i - 1];
                if (c == ch)
                    return i;
                // Quotes hold plain text, so nothing is nested inside them.
                if (ch != '"')
                {
                    if (c == '(')
                        i = FindNext(text, i + 1, ')');
                    else if (c == '"')
                        i = FindNext(text, i + 1, '"');
                }
                i += 1;
            }
            return text.Length + 1;
        }

        static bool IsNameChar(char c)
        {
            return PABCImpl.IsLetter(c) || PABCImpl.IsDigit(c) || c == '_';
        }

        /// <summary>
        /// One operand, text[c.Start..c.End]: a parenthesised group, a "text", a number, a variable
        /// name, or name(args) as a function call.
        /// </summary>
        public static Expr GetSimpleExpr(string text, ExprCoord c)
        {
            if (c.Start > c.End)
                throw new EmptyExprException(text, c.Start);
            char first = text[c.Start - 1];
            int i = c.Start + 1;
            if (first == '(' || first == '"')
            {
                i = FindNext(text, i, first == '(' ? ')' : '"');
                if (i != c.End)
                    throw new InvalidCharException(text, Math.Min(i + 1, c.End));
                if (first == '(')
                    return Expr.FromString(text, c.Start + 1, c.End - 1);
                return new SLiteralExpr(text.Substring(c.Start, c.End - c.Start - 1));
            }
            if (PABCImpl.IsDigit(first))
            {
                while (i <= c.End && (PABCImpl.IsDigit(text[i - 1]) || text[i - 1] == '.'))
                    i += 1;
                double val;
                if (i <= c.End || !double.TryParse(text.Substring(c.Start - 1, c.End - c.Start + 1), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out val))
                    throw new InvalidCharException(text, i);
                return new NLiteralExpr(val);
            }
            if (!PABCImpl.IsLetter(first) && first != '_')
                throw new InvalidCharException(text, c.Start);
            while (i <= c.End && IsNameChar(text[i - 1]))
                i += 1;
            string name = text.Substring(c.Start - 1, i - c.Start);
            if (i > c.End)
                return new VarExpr(name);
            if (text[i - 1] != '(' || FindNext(text, i + 1, ')') != c.End)
                throw new InvalidCharException(text, i);
            // The arguments are split at the commas that stand outside brackets and quotes.
            var args = new List<string>();
            int start = i + 1;
            while (start < c.End)
            {
                int comma = Math.Min(FindNext(text, start, ','), c.End);
                args.Add(text.Substring(start - 1, comma - start));
                start = comma + 1;
            }
            return new FuncExpr(name, args.ToArray());
        }

        /// <summary>
        /// Builds the tree from two or more operands: ^ binds first (PowExpr), then * and /
        /// (MltExpr), then + and - (PlusExpr).
        /// </summary>
        public static Expr ParseOrderedOps(string text, List<ExprCoord> coords)
        {
            var operand = new SimpleOperand(text);
            var sum = new PlusExpr();
            MltExpr term = null;
            PowExpr power = null;
            foreach (var coord in coords)
            {
                var op_expr = operand.ResolveExpr(coord);
                ArithOp op = op_expr.Item1;
                if (op == ArithOp.pow)
                {
                    power.Positive.Add(op_expr.Item2);
                    continue;
                }
                if (op == ArithOp.mlt || op == ArithOp.divide)
                {
                    power = new PowExpr();
                    (op == ArithOp.mlt ? term.Positive : term.Negative).Add(power);
                }
                else
                {
                    // plus, minus or none starts a new term.
                    term = new MltExpr();
                    power = new PowExpr();
                    term.Positive.Add(power);
                    (op == ArithOp.minus ? sum.Negative : sum.Positive).Add(term);
                }
                power.Positive.Add(op_expr.Item2);
            }
            return Simplify(sum);
        }

        /// <summary>
        /// Drops the groups that hold a single positive member.
        /// </summary>
        static Expr Simplify(Expr e)
        {
            var c = e as ComplexExpr;
            if (c == null)
                return e;
            for (int i = 0; i < c.Positive.Count; i++)
                c.Positive[i] = Simplify(c.Positive[i]);
            for (int i = 0; i < c.Negative.Count; i++)
                c.Negative[i] = Simplify(c.Negative[i]);
            if (c.Positive.Count == 1 && c.Negative.Count == 0)
                return c.Positive[0];
            return c;
        }
    }
}
