/*
 * Represents a string multiplied by a factor whose type is not yet known. Optimize rejects a
 * string factor or a factor product that divides. It turns the node into the numeric-count form
 * (OptSNMltExpr) once the factor proves numeric. Openup flattens a Base that is itself a product
 * into that numeric-count form. When the type is still open at run time, Calc checks the factor's
 * actual value: null gives an empty string, a double gives the repeat count, and anything else
 * raises an error.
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
public class OptSOMltExpr: OptSExprBase, IOptMltExpr
{
    
    public OptSExprBase Base;
    public OptExprBase Positive;
    public override IOptExpr Optimize()
    {
        Base=this.Base.Optimize().Openup().Optimize() as OptSExprBase;
        // The factor is simplified in the same optimize, open, optimize sequence as the Base.
        Positive=(this.Positive.Optimize().Openup().Optimize() as OptExprBase);
        // Multiplying a string by another string is rejected once the factor is known to be a
        // string.
        if (Positive is OptSExprBase)
        throw new CannotMltALotStringsException(this, this.Base, this.Positive);
        {
            var mult = Positive as IOptMltExpr;
            if (mult != default(IOptMltExpr))
            {
                if (mult.AnyNegative()) throw new CannotDivStringExprException(this, mult.GetPositive().Prepend(Base), mult.GetNegative());
            }
        }
        // A factor known to be numeric lets the node become the typed string-times-number form,
        // which can fold literals.
        if (Positive is OptNExprBase)
        return new OptSNMltExpr
        {Base=Base, Positive=Positive as OptNExprBase}.Optimize();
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
        this.Positive=this.Positive.FixVarExprs(sn, ss, so, nn, ns, no) as OptExprBase;
        return this;
    }
    public void ThrowTooManyStrings()
    {
        throw new CannotMltALotStringsException(this, this.Base, default(OptExprBase));
    }
    /// <summary>
    /// When the Base is itself a product, the result is always the numeric-count form, with this
    /// node's factor merged into the count.
    /// </summary>
    public override IOptExpr Openup()
    {
        this.Base = this.Base.Openup() as OptSExprBase;
        this.Positive = this.Positive.Openup() as OptExprBase;
        var mult = this.Base as IOptMltExpr;
        if (mult != default(IOptMltExpr))
        {
            // The inner product's single string becomes the Base, and its other factors join the
            // numeric count. A second string raises an error.
            var opened=new OptSNMltExpr();
            {
                var numbers=new OptNNMltExpr();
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
                    if (k is OptNExprBase) numbers.Positive.Add(k as OptNExprBase);
					else numbers.Positive.Add(OptExprBase.
                    AsDefinitelyNumExpr(k, () => throw new CannotMltALotStringsException(this, this.Base, default(OptExprBase))) as OptNExprBase);
                }
                {
                    var numMult = this.Positive as OptNNMltExpr;
                    if (numMult != default(OptNNMltExpr))
                    {
                        numbers.Positive.AddRange(numMult.Positive);
                    }
					else if (this.Positive is OptNExprBase) numbers.Positive.Add(this.Positive as OptNExprBase);
					else numbers.Positive.Add(OptExprBase.
                    AsDefinitelyNumExpr(this.Positive, () => throw new CannotMltALotStringsException(this, this.Base, default(OptExprBase))) as OptNExprBase);
                }
                opened.Positive = numbers;
            }
            return opened;
        }
        else return this;
    }
    /// <summary>
    /// Runs after the Base and factor calculations in the GetCalc chain, so both results are
    /// already available.
    /// </summary>
    internal void Calc()
    {
        var text=this.Base.res;
        var value=this.Positive.GetRes();
        // A null factor result yields an empty string rather than an error.
        if (value == default(object)) this.res = "";
        else
        {
            var count=default(double);
            // Only a double is accepted as a repeat count at run time. Any other value is treated
            // as a second string and rejected.
            if (value is double) count = (double)value;
            else throw new CannotMltALotStringsException(this, this.Base, value);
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
    }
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
