using System;

namespace ExprParser
{
    /// <summary>
    /// deflynum(x): its one operand as a number. A number passes and null counts as 0; anything
    /// else runs ifnot, or throws ExpectedNumValueException when there is no ifnot.
    /// </summary>
    public class OptFunc_DeflyNum : OptNFuncExpr
    {
        public ActionWrapper ifnot;

        public OptFunc_DeflyNum(OptExprBase[] par, ActionWrapper ifnot)
        {
            this.par = par;
            this.ifnot = ifnot;
            name = "deflynum";
        }

        public override Type[] GetTps()
        {
            return new[] { typeof(double) };
        }

        public override void CheckParams()
        {
            CheckParamsBase();
        }

        internal void Calc()
        {
            var v = par[0].GetRes();
            if (v is double d)
                res = d;
            else if (v == null)
                res = 0;
            else if (ifnot != null)
                ifnot.Invoke();
            else
                throw new ExpectedNumValueException();
        }

        public override Action GetCalc()
        {
            Action result = base.GetCalc();
            result += Calc;
            return result;
        }
    }
}
