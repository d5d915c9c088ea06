/*
 * Represents a string repeated a numeric number of times. Optimize rejects any division inside the
 * count and folds the node to a string literal when both parts are literals. Openup merges a Base
 * that is itself a product into this node: it keeps the one string factor as the Base and collects
 * every other factor, plus the current count, into one numeric product. At run time, GetCalc
 * evaluates Base and Positive before Calc repeats the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Windows.Forms;
using PABCSystem;
using static PABCSystem.PABCExtensions;
using static PABCSystem.PABCSystem;
using static PABCSystem_implementation______.PABCSystem_implementation______;

using MultExprs;

namespace ExprParser
{
public class OptSNMltExpr: OptSExprBase, IOptMltExpr
{
    
    public OptSExprBase Base;
    public OptNExprBase Positive;
    public override IOptExpr Optimize()
    {
        // Each part is optimized, opened, and optimized again, so flattened subexpressions are
        // simplified too.
        Base=this.Base.Optimize().Openup().Optimize() as OptSExprBase;
        Positive=this.Positive.Optimize().Openup().Optimize() as OptNExprBase;
        {
            var mult = Positive as IOptMltExpr;
            if (mult != default(IOptMltExpr))
            {
                // A string cannot be divided, so a count product with any divisor is rejected.
                if (mult.AnyNegative()) throw new CannotDivStringExprException(this, mult.GetPositive().Prepend(Base), mult.GetNegative());
            }
        }
        if ((Base is IOptLiteralExpr)&
        (Positive is IOptLiteralExpr))
        {
            var text=this.Base.res;
            var count=this.Positive.res;
            // Adding 0.5 and then truncating rounds a non-negative count to the nearest whole
            // number. For example, 2.5 becomes 3.
            var times=new BigInteger(count+0.5);
            if (times<0) throw new CanNotMltNegStringException(this, times);
            var length=times*new BigInteger(text.Length);
            if (length>int.MaxValue) throw new TooBigStringException(this, length);
            var sb=new StringBuilder((int)length);
            var repeats=(int)times;
            for (int i = 0; i < repeats; i++)
                sb.Append(text);
            return new OptSLiteralExpr(sb.ToString());
        }
        return this;
    }
    public bool AnyNegative()
    {
        return false;
    }
    public IEnumerable<OptExprBase> GetPositive()
    {
        var items=new OptExprBase[2];
        items[0]=this.Base;
        items[1]=this.Positive;
        return items;
    }
    public IEnumerable<OptExprBase> GetNegative()
    {
        return new OptExprBase[0];
    }
    public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, List<string> nn, List<string> ns, List<string> no)
    {
        this.Base=this.Base.FixVarExprs(sn, ss, so, nn, ns, no) as OptSExprBase;
        this.Positive=this.Positive.FixVarExprs(sn, ss, so, nn, ns, no) as OptNExprBase;
        return this;
    }
    public void ThrowTooManyStrings()
    {
        throw new CannotMltALotStringsException(this, this.Base, default(OptExprBase));
    }
    /// <summary>
    /// For example, ("ab"*2)*3 opens to "ab" times the numeric product [2,3].
    /// </summary>
    public override IOptExpr Openup()
    {
        this.Base = this.Base.Openup() as OptSExprBase;
        this.Positive = this.Positive.Openup() as OptNExprBase;
        OptSNMltExpr result = this;
        var mult = this.Base as IOptMltExpr;
        if (mult != default(IOptMltExpr))
        {
            var opened = new OptSNMltExpr();
            var numbers=new OptNNMltExpr();
            // The factors of the inner product are split into the single string, which becomes the
            // new Base, and the numeric factors. A second string factor raises an error.
            foreach (var k in mult.GetPositive())
            {
                if (k is OptSExprBase)
                {
                    if (opened.Base == default(OptSExprBase))
                    {
                        opened.Base = k as OptSExprBase;
                        continue;
                    }
                    else
                    {
                        throw new CannotMltALotStringsException(this, opened.Base, k);
                    }
                }
                // A factor that is neither typed as a string nor as a number is converted to a
                // numeric expression. The callback raises the too-many-strings error when the
                // conversion fails.
                if (k is OptNExprBase) numbers.Positive.Add(k as OptNExprBase);
				else numbers.Positive.Add(OptExprBase.
                AsDefinitelyNumExpr(k, () => throw new CannotMltALotStringsException(this, this.Base, default(OptExprBase))) as OptNExprBase);
            }
            {
                // An existing numeric product count is spread into the collected factors rather
                // than nested inside them.
                var numMult = this.Positive as OptNNMltExpr;
                if (numMult != default(OptNNMltExpr))
                {
                    numbers.Positive.AddRange(numMult.Positive);
                }
				else numbers.Positive.Add(this.Positive);
            }
            opened.Positive = numbers;
            result = opened;
        }
        return result;
    }
    /// <summary>
    /// Repeats the text using the same rounding and size limits as Optimize, but with values
    /// computed at run time.
    /// </summary>
    internal void Calc()
    {
        var text=this.Base.res;
        var count=this.Positive.res;
        var times=new BigInteger(count+0.5);
        if (times<0) throw new CanNotMltNegStringException(this, times);
        var length=times*new BigInteger(text.Length);
        if (length>int.MaxValue) throw new TooBigStringException(this, length);
        var sb=new StringBuilder((int)length);
        var repeats=(int)times;
        for (int i = 0; i < repeats; i++)
            sb.Append(text);
        this.res = sb.ToString();
    }
    /// <summary>
    /// The Base and count calculations are chained first, so both res values are set before Calc
    /// runs.
    /// </summary>
    public override Action GetCalc()
    {
        Action calc=null;
        calc += Base.GetCalc();
        calc += Positive.GetCalc();
        calc += Calc;
        return calc;
    }
    public override String ToString()
    {
        return string.Format("( {0}*{1} )", Base, Positive);
    }
}
}
