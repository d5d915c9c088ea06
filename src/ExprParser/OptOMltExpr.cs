/*
 * Evaluates and simplifies a product of factors whose types may only be known at run time, with
 * Positive factors multiplied and Negative ones divided. Openup flattens nested products into one
 * node, and Optimize simplifies each factor. Optimize then hands the product to a string-repeat
 * node (OptSOMltExpr) when exactly one factor is a string, or to a numeric node (OptNNMltExpr)
 * when every factor is numeric. Otherwise it folds the numeric literals into one constant. At run
 * time, GetCalc chains each factor's calculation before Calc, so Calc can read every factor's
 * result through GetRes and either multiply numbers or repeat a string.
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
public class OptOMltExpr: OptOExprBase, IOptMltExpr
{
    
    /// <summary>
    /// Factors that multiply the result; Negative holds the divisors. Both lists are created by
    /// Initialize, which the constructor calls, so they are never null after construction.
    /// </summary>
    public List<OptExprBase> Positive;
    public List<OptExprBase> Negative;
    
    public void Initialize()
    {
        Positive = new List<OptExprBase>();
        Negative = new List<OptExprBase>();
    }
    public OptOMltExpr() => Initialize();
    public bool AnyNegative()
    {
        return Enumerable.Any<OptExprBase>(Negative);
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
    /// Each factor is replaced in place by what its own FixVarExprs returns. This node keeps its
    /// identity and is returned as is.
    /// </summary>
    public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, List<string> nn, List<string> ns, List<string> no)
    {
        for (int i = 0; i < Positive.Count; i++)
            Positive[i] = Positive[i].FixVarExprs(sn, ss, so, nn, ns, no) as OptExprBase;
        for (int i = 0; i < Negative.Count; i++)
            Negative[i] = Negative[i].FixVarExprs(sn, ss, so, nn, ns, no) as OptExprBase;
        return this;
    }
    public override IOptExpr Openup()
    {
        for (int i = 0; i < Positive.Count; i++)
            Positive[i] = Positive[i].Openup() as OptExprBase;
        for (int i = 0; i < Negative.Count; i++)
            Negative[i] = Negative[i].Openup() as OptExprBase;
        // Children are opened first, so flattening one level here also absorbs products that were
        // nested more deeply.
        if (Enumerable.Any<OptExprBase>(Enumerable.Concat<OptExprBase>(Positive, Negative), e => e is IOptMltExpr))
        {
            var opened=new OptOMltExpr();
            foreach (var item in Positive)
            {
                var mult=item as IOptMltExpr;
                if (mult != default(IOptMltExpr))
                {
                    // A nested product in the numerator keeps its sides. For example, a*(b/c)
                    // becomes [a,b]/[c].
                    opened.Positive.AddRange(mult.GetPositive());
                    opened.Negative.AddRange(mult.GetNegative());
                }
				else opened.Positive.Add(item);
            }
            foreach (var item in Negative)
            {
                var mult=item as IOptMltExpr;
                if (mult != default(IOptMltExpr))
                {
                    // A nested product in the denominator swaps its sides. For example, a/(b/c)
                    // becomes [a,c]/[b].
                    opened.Negative.AddRange(mult.GetPositive());
                    opened.Positive.AddRange(mult.GetNegative());
                }
				else opened.Negative.Add(item);
            }
            return opened;
        }
        return this;
    }
    public override IOptExpr Optimize()
    {
        for (int i = 0; i < Positive.Count; i++)
            Positive[i] = Positive[i].Optimize().Openup().Optimize() as OptExprBase;
        for (int i = 0; i < Negative.Count; i++)
            Negative[i] = Negative[i].Optimize().Openup().Optimize() as OptExprBase;
        var all=Enumerable.Concat<OptExprBase>(Positive, Negative);
        var stringCount=Enumerable.Count<OptExprBase>(all, e => e is OptSExprBase);
        // A product can repeat a string but cannot combine two strings, so more than one
        // string-typed factor is rejected at optimization time.
        if (stringCount > 1)
        throw new CannotMltALotStringsException(this, Enumerable.Where<OptExprBase>(all, e => e is OptSExprBase));
        if (stringCount == 1)
        {
            if (Enumerable.Any<OptExprBase>(Negative))
            throw new CannotDivStringExprException(this, Positive, Negative);
            // The single string factor becomes the Base, and the remaining numerator factors form
            // a new product that is used as the repeat count.
            var stringMult=new OptSOMltExpr();
            var rest=new OptOMltExpr();
            foreach (var item in Positive)
            {
                var str=item as OptSExprBase;
                if (str != default(OptSExprBase))
                {
                    stringMult.Base = str;
                }
				else rest.Positive.Add(item);
            }
            stringMult.Positive = rest;
            return stringMult.Optimize();
        }
        // When every factor is numeric, the whole product is rebuilt as a numeric-only
        // multiplication and optimized by that type.
        if (Enumerable.All<OptExprBase>(all, e => e is OptNExprBase))
        {
            var numMult=new OptNNMltExpr();
            numMult.Positive = Positive.ConvertAll<OptNExprBase>(e => e as OptNExprBase);
            numMult.Negative = Negative.ConvertAll<OptNExprBase>(e => e as OptNExprBase);
            return numMult.Optimize();
        }
        // Folding needs at least two literal factors to gain anything. Otherwise the node is
        // returned unchanged.
        if (Enumerable.Count<OptExprBase>(all, e => e is IOptLiteralExpr) < 2)
        return this;
        // Numeric literals collapse into one factor. For example, [x,2,3]/[4] gives factor 2*3/4 =
        // 1.5, and the result is [x,1.5]/[].
        var folded=new OptOMltExpr();
        var factor=1.0;
        foreach (var item in Positive)
        {
            var num=item as OptNLiteralExpr;
            if (num != default(OptNLiteralExpr))
            {
                // Only numeric literals are folded; other factors are known only at run time.
                factor *= num.res;
            }
			else folded.Positive.Add(item);
        }
        foreach (var item in Negative)
        {
            var num=item as OptNLiteralExpr;
            if (num != default(OptNLiteralExpr))
            {
                factor /= num.res;
            }
			else folded.Negative.Add(item);
        }
        // A factor of exactly 1 is dropped. For example, [x,2]/[2] folds to [x].
        if (factor != 1) folded.Positive.Add(new OptNLiteralExpr(factor));
        return folded;
    }
    public bool IsStringResult(OptExprBase a)
    {
        return a.GetRes() is String;
    }
    public object GetResult(OptExprBase a)
    {
        return a.GetRes();
    }
    public bool IsStringValue(object a)
    {
        return a is String;
    }
    /// <summary>
    /// Reads the factors' results, which the earlier delegates in the GetCalc chain have already
    /// set. Calc stores the product, or the repeated string, in res.
    /// </summary>
    internal void Calc()
    {
        if (Enumerable.Any<OptExprBase>(Enumerable.Concat<OptExprBase>(Positive, Negative), e => e.GetRes() is String))
        {
            if (Enumerable.Any<OptExprBase>(Negative))
            throw new CannotDivStringExprException(this, Positive, Negative);
            var factor=1.0;
            string text = default(string);
            for (int i = 0; i < Positive.Count; i++)
            {
                var value = Positive[i].GetRes();
                if (value is string)
                {
                    if (text == default(string))
                    {
                        text = value as string;
                        continue;
                    }
                    else
                    {
                        throw new CannotMltALotStringsException(this, Enumerable.Where<object>(Enumerable.Select<OptExprBase, object>(Positive, e => e.GetRes()), v => v is string));
                    }
                }
                // A null factor result makes the whole string product empty and stops the loop
                // immediately.
                if (value == default(object))
                {
                    this.res ="";
                    return;
                }
                factor *= (double)value;
            }
            // Adding 0.5 before the BigInteger conversion truncates toward zero, which rounds
            // non-negative counts to the nearest whole number. For example, 2.6 gives 3.1 and then
            // 3. A count of -0.7 gives 0, while -2 gives -1 and is rejected.
            var times=new BigInteger(factor+0.5);
            if (times<0) throw new CanNotMltNegStringException(this, times);
            var length=times*new BigInteger(text.Length);
            // The total length, count times text length, must fit an int for the StringBuilder
            // capacity. For example, 3 repeats of "ab" reserve 6 characters.
            if (length>int.MaxValue) throw new TooBigStringException(this, length);
            var sb=new StringBuilder((int)length);
            var repeats=(int)times;
            for (int i = 0; i < repeats; i++)
                sb.Append(text);
            this.res = sb.ToString();
        }
        else
        {
            var product=1.0;
            for (int i = 0; i < Positive.Count; i++)
            {
                object value = Positive[i].GetRes();
                // A null factor counts as zero in the numerator.
                if (value == default(object)) product = 0;
				else product *= (double)value;
            }
            for (int i = 0; i < Negative.Count; i++)
            {
                object value = Negative[i].GetRes();
                // A null divisor divides by zero, which with doubles gives infinity or NaN rather
                // than an exception.
                if (value == default(object)) product/=0;
				else product/=(double)value;
            }
            this.res = product;
        }
    }
    /// <summary>
    /// Multicast delegates run in the order they are added. The factors' calculations, Positive
    /// then Negative, therefore all finish before this node's Calc reads their results.
    /// </summary>
    public override Action GetCalc()
    {
        Action calc=null;
        foreach (var item in Enumerable.Concat<OptExprBase>(Positive, Negative))
        calc += item.GetCalc();
        calc += Calc;
        return calc;
    }
    public override String ToString()
    {
        return string.Format("( [{0}]/[{1}] )", JoinIntoString(Positive, "*"), JoinIntoString(Negative, "*"));
    }
}
}
