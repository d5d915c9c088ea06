/*
 * Defines the errors raised while an expression is read, converted or computed. Every class here
 * derives from ExprCompilingException, so one catch of that type covers them all, including the
 * multiplication and division errors kept in MultExprs. Each constructor formats its message with
 * string.Format. Any sender or list argument appears in the message through its ToString.
 */
using System;
using System.Collections.Generic;

namespace ExprParser
{
    /// <summary>
    /// The base of every error found while reading, optimizing or computing an expression.
    /// </summary>
    public class ExprCompilingException : Exception
    {
        /// <summary>
        /// Leaves the message to Exception's default.
        /// </summary>
        public ExprCompilingException()
        {
        }

        public ExprCompilingException(string message) : base(message)
        {
        }
    }

    public class EmptyExprException : ExprCompilingException
    {
        /// <summary>
        /// Takes the 1-based index of the parser helpers. GetSimpleExpr passes c.Start when an
        /// operand's range is empty, as with the missing operand after the plus in "1+".
        /// </summary>
        public EmptyExprException(string text, int index)
            : base(string.Format("Empty expression at {0} in \"{1}\"", index, text))
        {
        }
    }

    public class InvalidCharException : ExprCompilingException
    {
        /// <summary>
        /// For an operand "2x" spanning 1..2, GetSimpleExpr reads digits from index 2, stops at
        /// 'x', and reports index 2 because the scan ended before c.End.
        /// </summary>
        public InvalidCharException(string text, int index)
            : base(string.Format("Invalid character at {0} in \"{1}\"", index, text))
        {
        }
    }

    public class ReadingOutOfRangeException : ExprCompilingException
    {
        /// <summary>
        /// The tests expect this for "(1+2", where no ')' closes the bracket.
        /// </summary>
        public ReadingOutOfRangeException(string text, int index)
            : base(string.Format("Reading past the end at {0} in \"{1}\": unclosed bracket or quote", index, text))
        {
        }
    }

    public class CannotCalcLoadedExpr : ExprCompilingException
    {
        /// <summary>
        /// A tree straight from Expr.FromString throws this from its own Calc; the tests call Calc
        /// with null dictionaries.
        /// </summary>
        public CannotCalcLoadedExpr()
            : base("A loaded expression must be converted by OptExprWrapper.FromExpr before it is computed")
        {
        }
    }

    public class InvalidFuncParamCountException : ExprCompilingException
    {
        /// <summary>
        /// expected and found are parameter counts. For deflynum(1,2) the function's single
        /// parameter is set against the two that were given.
        /// </summary>
        public InvalidFuncParamCountException(object sender, string name, int expected, int found)
            : base(string.Format("Function {0} takes {1} parameters, but {2} were given: {3}", name, expected, found, sender))
        {
        }
    }

    public class InvalidFuncParamTypesException : ExprCompilingException
    {
        /// <summary>
        /// index is the parameter's position, and both types are printed through Type.ToString. The
        /// tests raise this with deflynum("t").
        /// </summary>
        public InvalidFuncParamTypesException(object sender, string name, int index, Type expected, Type found)
            : base(string.Format("Parameter {0} of function {1} must be {2}, not {3}: {4}", index, name, expected, found, sender))
        {
        }
    }

    public class CannotSubStringExprException : ExprCompilingException
    {
        /// <summary>
        /// The subtracted operands are joined with commas inside -[...]; "1-\"a\"" raises it.
        /// </summary>
        public CannotSubStringExprException(object sender, IEnumerable<OptExprBase> sub)
            : base(string.Format("Cannot subtract from a text: -[{0}] in {1}", string.Join(",", sub), sender))
        {
        }
    }

    public class CannotPowStringException : ExprCompilingException
    {
        /// <summary>
        /// Covers a text used as either the base or the exponent.
        /// </summary>
        public CannotPowStringException(object sender)
            : base(string.Format("Cannot raise a text to a power or use it as an exponent: {0}", sender))
        {
        }
    }
}

namespace MultExprs
{
    using ExprParser;

    public class CannotMltALotStringsException : ExprCompilingException
    {
        /// <summary>
        /// For several text factors at once, such as "a"*"b".
        /// </summary>
        public CannotMltALotStringsException(object sender, IEnumerable<object> factors)
            : base(string.Format("Cannot multiply texts together: [{0}] in {1}", string.Join(",", factors), sender))
        {
        }

        /// <summary>
        /// For one text paired with a single other factor.
        /// </summary>
        public CannotMltALotStringsException(object sender, object text, object other)
            : base(string.Format("Cannot multiply the text {0} by {1}: {2}", text, other, sender))
        {
        }
    }

    public class CannotDivStringExprException : ExprCompilingException
    {
        /// <summary>
        /// Numerators and denominators are listed separately; "a"/2 raises it.
        /// </summary>
        public CannotDivStringExprException(object sender, IEnumerable<OptExprBase> numerators, IEnumerable<OptExprBase> denominators)
            : base(string.Format("Cannot divide a text: [{0}]/[{1}] in {2}", string.Join(",", numerators), string.Join(",", denominators), sender))
        {
        }
    }

    public class CanNotMltNegStringException : ExprCompilingException
    {
        /// <summary>
        /// times is a BigInteger, so counts outside the long range can still be shown; the tests
        /// raise this with a factor of -2.
        /// </summary>
        public CanNotMltNegStringException(object sender, System.Numerics.BigInteger times)
            : base(string.Format("Cannot repeat a text {0} times: {1}", times, sender))
        {
        }
    }

    public class TooBigStringException : ExprCompilingException
    {
        /// <summary>
        /// The length is a BigInteger for the same reason, so oversized products print in full.
        /// </summary>
        public TooBigStringException(object sender, System.Numerics.BigInteger length)
            : base(string.Format("A text of {0} characters is too long: {1}", length, sender))
        {
        }
    }
}
