using System;
using System.Collections.Generic;

namespace ExprParser
{
    /// <summary>
    /// An expression that computes its value from numeric and string variables.
    /// </summary>
    public interface IExpr
    {
        object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars);
    }

    /// <summary>
    /// A node of the optimized tree (see OptExprBase).
    /// </summary>
    public interface IOptExpr
    {
        object GetRes();
        Type GetResType();
        IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, List<string> nn, List<string> ns, List<string> no);
        IOptExpr Openup();
        IOptExpr Optimize();
        Action GetCalc();
    }

    public interface IOptLiteralExpr
    {
    }

    public interface IOptVarExpr
    {
    }

    public interface IOptPlusExpr
    {
        IEnumerable<OptExprBase> GetPositive();
        IEnumerable<OptExprBase> GetNegative();
    }

    public interface IOptMltExpr
    {
        bool AnyNegative();
        IEnumerable<OptExprBase> GetPositive();
        IEnumerable<OptExprBase> GetNegative();
    }

    public interface IOptPowExpr
    {
        IEnumerable<OptExprBase> GetPositive();
    }

    public interface IOptFuncExpr
    {
        void CheckParams();
    }

    /// <summary>
    /// The operation standing before an operand.
    /// </summary>
    public enum ArithOp
    {
        none,
        plus,
        minus,
        mlt,
        divide,
        pow
    }

    public delegate void CalcProcedure();

    public delegate void OpAccumulator(ArithOp op);

    /// <summary>
    /// Hands an action on to whoever runs it later.
    /// </summary>
    public class ActionWrapper
    {
        public Action Action;

        public ActionWrapper(Action action)
        {
            Action = action;
        }

        public void Invoke()
        {
            Action();
        }
    }
}
