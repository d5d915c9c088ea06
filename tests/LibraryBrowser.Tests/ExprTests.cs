/*
 * Tests the expression pipeline end to end. Each case parses text with Expr.FromString, converts
 * it with OptExprWrapper.FromExpr and computes it with two variable dictionaries. The cases cover
 * operator precedence, both kinds of variables, null, deflynum, powers and each error type.
 */
using System;
using System.Collections.Generic;
using ExprParser;
using MultExprs;
using Xunit;

namespace LibraryBrowser.Tests
{
    public class ExprTests
    {
        /// <summary>
        /// Passes empty name lists, and replaces null dictionaries with empty ones so Calc always
        /// receives both.
        /// </summary>
        static object Calc(string text, Dictionary<string, double> nvs = null, Dictionary<string, string> svs = null)
        {
            var e = OptExprWrapper.FromExpr(Expr.FromString(text), new List<string>(), new List<string>());
            return e.Calc(nvs ?? new Dictionary<string, double>(), svs ?? new Dictionary<string, string>());
        }

        /// <summary>
        /// "-2^2+10" gives 6 because the power is taken first and the minus negates the whole term:
        /// -(4)+10. "8/4/2" gives 1 because both divisors land in one Negative list: 8/(4*2).
        /// </summary>
        [Theory]
        [InlineData("1+2*3", 7.0)]
        [InlineData("(1+2)*3", 9.0)]
        [InlineData("10-4-3", 3.0)]
        [InlineData("8/4/2", 1.0)]
        [InlineData("2*3^2", 18.0)]
        [InlineData("-2^2+10", 6.0)]
        [InlineData("-(1+2)", -3.0)]
        [InlineData("2*(3-(4-1))+1.5", 1.5)]
        public void Precedence(string text, double expected)
        {
            Assert.Equal(expected, Calc(text));
        }

        [Fact]
        public void VariablesFromBothDictionaries()
        {
            var nvs = new Dictionary<string, double> { { "x", 4 } };
            var svs = new Dictionary<string, string> { { "s", "ab" } };
            // With x = 4, x*2+1 gives 9.
            Assert.Equal(9.0, Calc("x*2+1", nvs, svs));
            Assert.Equal("ab!", Calc("s+\"!\"", nvs, svs));
            // A numeric variable joined to a text is written as digits, giving "ab4".
            Assert.Equal("ab4", Calc("\"ab\"+x", nvs, svs));
            // A numeric group is computed before it is joined.
            Assert.Equal("ab3", Calc("\"ab\"+(x-1)", nvs, svs));
            // A text times a number repeats the text, so "ab"*3 gives "ababab".
            Assert.Equal("ababab", Calc("\"ab\"*3"));
            // With x = 4, (x-2) is 2, so s is repeated twice.
            Assert.Equal("abab", Calc("s*(x-2)", nvs, svs));
        }

        [Fact]
        public void NullAndMissingVariables()
        {
            // The null literal computes to null.
            Assert.Null(Calc("null"));
            // An absent variable adds as zero here, so missing+1 gives 1.
            Assert.Equal(1.0, Calc("missing+1"));
            // Multiplying by null repeats the text zero times, giving an empty text.
            Assert.Equal("", Calc("\"ab\"*null"));
        }

        [Fact]
        public void DeflyNum()
        {
            var nvs = new Dictionary<string, double> { { "x", 2 }, { "y", 5 } };
            // Unset names read as null, so deflynum(none) gives 0. A text variable has no ifnot to
            // fall back on because Funcs passes null, so it throws ExpectedNumValueException.
            Assert.Equal(2.0, Calc("deflynum(x)", nvs));
            Assert.Equal(0.0, Calc("deflynum(none)"));
            Assert.Throws<ExpectedNumValueException>(() => Calc("deflynum(s)", null, new Dictionary<string, string> { { "s", "t" } }));
            // A text literal and an extra argument are both rejected by CheckParams.
            Assert.Throws<InvalidFuncParamTypesException>(() => Calc("deflynum(\"t\")"));
            Assert.Throws<InvalidFuncParamCountException>(() => Calc("deflynum(1,2)"));
            // Literal factors fold; the others are read at run time.
            Assert.Equal(60.0, Calc("2*x*3*deflynum(y)", nvs));
        }

        [Fact]
        public void Powers()
        {
            var nvs = new Dictionary<string, double> { { "x", 3 } };
            Assert.Equal(9.0, Calc("x^2", nvs));
            // Powers group left to right: 2^3^2 is (2^3)^2 = 64, and with x = 3, 2^x^3 is (2^3)^3
            // = 512.
            Assert.Equal(512.0, Calc("2^deflynum(x)^3", nvs));
            Assert.Equal(64.0, Calc("2^3^2"));
            Assert.Throws<CannotPowStringException>(() => Calc("\"a\"^2"));
        }

        [Fact]
        public void Errors()
        {
            // An empty text and an empty operand after + both raise EmptyExprException.
            Assert.Throws<EmptyExprException>(() => Calc(""));
            Assert.Throws<EmptyExprException>(() => Calc("1+"));
            Assert.Throws<InvalidCharException>(() => Calc("1+$"));
            // For "2x", the digit scan stops at index 2.
            Assert.Throws<InvalidCharException>(() => Calc("2x"));
            Assert.Throws<ReadingOutOfRangeException>(() => Calc("(1+2"));
            Assert.Throws<CannotSubStringExprException>(() => Calc("1-\"a\""));
            Assert.Throws<CannotMltALotStringsException>(() => Calc("\"a\"*\"b\""));
            Assert.Throws<CannotDivStringExprException>(() => Calc("\"a\"/2"));
            Assert.Throws<CanNotMltNegStringException>(() => Calc("\"a\"*(0-2)"));
            // Assert.Throws matches the exact type, so an undefined function raises the base
            // ExprCompilingException itself, with the name in its message.
            var ex = Assert.Throws<ExprCompilingException>(() => Calc("nofunc(1)"));
            Assert.Contains("nofunc", ex.Message);
            // A loaded tree must be converted before it can be computed.
            Assert.Throws<CannotCalcLoadedExpr>(() => Expr.FromString("1").Calc(null, null));
        }
    }
}
