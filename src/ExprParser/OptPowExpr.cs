using System;
using System.Collections.Generic;
using System.Linq;

namespace ExprParser
{
    /// <summary>
    /// Внутреннее Li-представление выражения
    /// Указанное выражение является степенью числа: n0^(n1*...*nk) (см Calc)
    /// </summary>
    public class OptNPowExpr : OptNExprBase, IOptPowExpr
    {
        /// <summary>
        /// Список операндов, входящих в данное выражение
        /// В выражении используется n0^...^n(Positive.Count-1)
        /// </summary>
		public List<OptNExprBase> Positive;

        public void InitPositive()
        {
            Positive = new List<OptNExprBase>();
        }

        public OptNPowExpr()
        {
            InitPositive();
        }

        /// <summary>
        /// Внутренний метод проверки, является ли выражение константным
        /// </summary>
        public bool IsLiteralExpr(OptNExprBase a)
        {
            return a is IOptLiteralExpr;
        }

        /// <summary>
        /// Метод, возвращающий делегат, вычисляющий операнды и затем само выражение
        /// </summary>
		public override System.Action GetCalc()
		{
			System.Action result = default(System.Action);
			foreach (var par in Positive)
				result += par.GetCalc();
			// Calc is combined last, so every operand's res is ready before the power is computed.
			result += Calc;
			return result;
		}

        /// <summary>
        /// Метод, создающий лучшее представление данного выражения (лучшее с точки зрения времени вычислений)
        /// Сначала оптимизирует операнды, затем сворачивает константные операнды
        /// </summary>
        public override IOptExpr Optimize()
        {
			IOptExpr result;
            int literals;
            for (int i = 0; i <= Positive.Count - 1; i++)
				Positive[i] = (Positive[i].Optimize()).Openup().Optimize() as OptNExprBase;
			literals = System.Linq.Enumerable.Count<OptNExprBase>(Positive, a => a is IOptLiteralExpr);
			if (literals == Positive.Count)
			{
				OptNLiteralExpr z = new OptNLiteralExpr();
				// Folds from the left: [2,3,2] gives (2^3)^2 = 64, which equals 2^(3*2) computed
				// by Calc.
				z.res = Positive[0].res;
				foreach (var i in System.Linq.Enumerable.Skip<OptNExprBase>(Positive, 1))
					z.res = PABCSystem.PABCSystem.Power(z.res, i.res);
				result = z;
			}
			else if (literals < 2)
				result = this;
			else if ((Positive[0] as IOptLiteralExpr) != null)
			{
				// The base literal is raised to each constant exponent in turn, since
				// (a^b)^c = a^(b*c).
				OptNPowExpr res = new OptNPowExpr();
				OptNLiteralExpr z = new OptNLiteralExpr(Positive[0].res);
				res.Positive.Add(z);
				foreach (var i in System.Linq.Enumerable.Skip<OptNExprBase>(Positive, 1))
				{
					if (i is IOptLiteralExpr)
						z.res = PABCSystem.PABCSystem.Power(z.res, i.res);
					else
						res.Positive.Add(i);
				}
				result = res;
			}
			else
			{
				OptNPowExpr res = new OptNPowExpr();
				// Constant exponents are multiplied into one factor, because a^b^c is computed as
				// a^(b*c). For a base x with [x,2,3,y] the list becomes [x,y,6].
				double c = 1;
				res.Positive.Add(Positive[0]);
				foreach (var i in System.Linq.Enumerable.Skip<OptNExprBase>(Positive, 1))
				{
					if (i is IOptLiteralExpr)
						c *= i.res;
					else
						res.Positive.Add(i);
				}
				// A factor of 1 is left out, since a^(e*1) = a^e.
				if (c != 1)
					res.Positive.Add(new OptNLiteralExpr(c));
				result = res;
			}
			return result;
        }

        /// <summary>
        /// Возвращает коллекцию операндов данного выражения
        /// </summary>
		public System.Collections.Generic.IEnumerable<OptExprBase> GetPositive()
        {
			return System.Linq.Enumerable.Select<OptNExprBase, OptExprBase>(Positive, a => a as OptExprBase);
        }

        /// <summary>
        /// Метод, заменяющий себя выражением более позднего этапа на основе массивов переменных
        /// Также осуществляет привязку переменных (см FixVarExprs для выражений переменных)
        /// Данный метод тоже вызывается один раз
        /// </summary>
        /// <returns>Новое выражение</returns>
        /// <param name="sn">Массив со значениями используемых переменных с вещественным типом</param>
        /// <param name="ss">Массив со значениями используемых переменных строкового типа</param>
        /// <param name="so">Массив со значениями используемых переменных произвольного типа</param>
        /// <param name="nn">Список имён используемых переменных с вещественным типом</param>
        /// <param name="ns">Список имён используемых переменных строкового типа</param>
        /// <param name="no">Список имён используемых переменных типа object</param>
        public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, System.Collections.Generic.List<string> nn, System.Collections.Generic.List<string> ns, System.Collections.Generic.List<string> no)
		{
			int last = Positive.Count - 1;
			int k = 0;
			if (k <= last)
				do
				{
					Positive[k] = Positive[k].FixVarExprs(sn, ss, so, nn, ns, no) as OptNExprBase;
					k += 1;
				} while (!(k > last));
			return this;
		}

        /// <summary>
        /// Метод, разворачивающий вложенные выражения степени: если основание само является степенью,
        /// её операнды переносятся в данное выражение
        /// </summary>
        public override IOptExpr Openup()
		{
			int last = Positive.Count - 1;
			int k = 0;
			if (k <= last)
				do
				{
					Positive[k] = Positive[k].Openup() as OptNExprBase;
					k += 1;
				} while (!(k > last));
			IOptPowExpr z1 = default(IOptPowExpr), y = default(IOptPowExpr);
			// Flattens only when the base is itself a power: (a^[b])^[c] becomes a^[b,c]. A power
			// in any exponent position is left nested.
			if (PABCSystem.PABCSystem.__TypeCheckAndAssignForIsMatch<IOptPowExpr>(Positive[0], ref z1))
			{
				PABCSystem_implementation______.PABCSystem_implementation______.Deconstruct<IOptPowExpr>(z1, ref y);
				OptNPowExpr res = new OptNPowExpr();
				foreach (var i in y.GetPositive())
					if (i is OptNExprBase)
						res.Positive.Add(i as OptNExprBase);
					else
						res.Positive.Add(OptExprBase.AsDefinitelyNumExpr(i, null) as OptNExprBase);
				res.Positive.AddRange(System.Linq.Enumerable.Skip<OptNExprBase>(Positive, 1));
				return res;
			}
			else
				return this;
		}

        /// <summary>
        /// Метод, вычисляющий данное выражение. Внутренний метод
        /// </summary>
		internal void Calc()
		{
			// Exponents are multiplied first and the base is raised once: for [2,3,2], res is 2^6
			// = 64. A list of one operand gives base^1.
			res = 1;
			int last = Positive.Count - 1;
			int k = 1;
			if (k <= last)
				do
				{
					res *= Positive[k].res;
					k += 1;
				} while (!(k > last));
			// Throws if Positive is empty, because the base is read at index 0.
			res = PABCSystem.PABCSystem.Power(Positive[0].res, res);
		}

        /// <summary>
        /// Возвращает строковое представление выражения и используемых в нём других выражений
        /// </summary>
        public override string ToString()
        {
			return string.Format("PowExpr({0}^[{1}])", System.Linq.Enumerable.First<OptNExprBase>(Positive), PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(System.Linq.Enumerable.Skip<OptNExprBase>(Positive, 1), ","));
		}
	}


    /// <summary>
    /// Внутреннее Li-представление выражения
    /// Указанное выражение является степенью объекта (см Calc)
    /// </summary>
    public class OptOPowExpr : OptNExprBase, IOptPowExpr
    {
        /// <summary>
        /// Список операндов, входящих в данное выражение
        /// В выражении используется n0^...^n(Positive.Count-1)
        /// </summary>
		public List<OptExprBase> Positive;

        public void InitPositive()
        {
            Positive = new List<OptExprBase>();
        }

        public OptOPowExpr()
        {
            InitPositive();
        }

        /// <summary>
        /// Метод, возвращающий коллекцию операндов данного выражения
        /// </summary>
		public System.Collections.Generic.IEnumerable<OptExprBase> GetPositive()
		{
			return Positive;
		}

        /// <summary>
        /// Метод, заменяющий себя выражением более позднего этапа на основе массивов переменных
        /// Также осуществляет привязку переменных (см FixVarExprs для выражений переменных)
        /// Данный метод тоже вызывается один раз
        /// </summary>
        /// <returns>Новое выражение</returns>
        /// <param name="sn">Массив со значениями используемых переменных с вещественным типом</param>
        /// <param name="ss">Массив со значениями используемых переменных строкового типа</param>
        /// <param name="so">Массив со значениями используемых переменных произвольного типа</param>
        /// <param name="nn">Список имён используемых переменных с вещественным типом</param>
        /// <param name="ns">Список имён используемых переменных строкового типа</param>
        /// <param name="no">Список имён используемых переменных типа object</param>
        public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, System.Collections.Generic.List<string> nn, System.Collections.Generic.List<string> ns, System.Collections.Generic.List<string> no)
		{
			int last = Positive.Count - 1;
			int k = 0;
			if (k <= last)
				do
				{
					Positive[k] = Positive[k].FixVarExprs(sn, ss, so, nn, ns, no) as OptExprBase;
					k += 1;
				} while (!(k > last));
			return this;
		}

        /// <summary>
        /// Метод, разворачивающий вложенные выражения степени: если основание само является степенью,
        /// её операнды переносятся в данное выражение
        /// </summary>
        public override IOptExpr Openup()
		{
			int last = Positive.Count - 1;
			int k = 0;
			if (k <= last)
				do
				{
					Positive[k] = Positive[k].Openup() as OptExprBase;
					k += 1;
				} while (!(k > last));
			IOptPowExpr z1 = default(IOptPowExpr), y = default(IOptPowExpr);
			if (PABCSystem.PABCSystem.__TypeCheckAndAssignForIsMatch<IOptPowExpr>(Positive[0], ref z1))
			{
				PABCSystem_implementation______.PABCSystem_implementation______.Deconstruct<IOptPowExpr>(z1, ref y);
				OptOPowExpr res = new OptOPowExpr();
				res.Positive.AddRange(y.GetPositive());
				res.Positive.AddRange(System.Linq.Enumerable.Skip<OptExprBase>(Positive, 1));
				return res;
			}
			else
				return this;
		}

        /// <summary>
        /// Внутренний метод проверки, является ли выражение строковым
        /// </summary>
        public bool IsStringExpr(OptExprBase a)
		{
			return a is OptSExprBase;
		}

        /// <summary>
        /// Внутренний метод проверки, является ли выражение числовым
        /// </summary>
        public bool IsNumericExpr(OptExprBase a)
		{
			return a is OptNExprBase;
		}

        /// <summary>
        /// Внутренний метод приведения выражения к числовому типу
        /// </summary>
        public OptNExprBase AsNumericExpr(OptExprBase a)
		{
			return a as OptNExprBase;
		}

        /// <summary>
        /// Внутренний метод проверки, является ли выражение константным
        /// </summary>
        public bool IsLiteralExpr(OptExprBase a)
		{
			return a is IOptLiteralExpr;
		}

        /// <summary>
        /// Метод, создающий лучшее представление данного выражения (лучшее с точки зрения времени вычислений)
        /// Сначала оптимизирует операнды, затем сворачивает константные операнды
        /// </summary>
        public override IOptExpr Optimize()
		{
			IOptExpr result;
			int last = Positive.Count - 1;
			int k = 0;
			if (k <= last)
				do
				{
					Positive[k] = (Positive[k].Optimize()).Openup().Optimize() as OptExprBase;
					k += 1;
				} while (!(k > last));
			// Any string operand is rejected at optimization time rather than on every run.
			if (Positive.Any(a => a is OptSExprBase))
				throw new CannotPowStringException(this);
			else if (Positive.All(a => a is OptNExprBase))
			{
				OptNPowExpr res = new OptNPowExpr();
				// When all operands are numeric, this node is replaced by the numeric power and
				// optimized as one.
				res.Positive = Positive.ConvertAll<OptNExprBase>(a => a as OptNExprBase);
				result = res.Optimize();
			}
			else if (System.Linq.Enumerable.Count<OptExprBase>(Positive, a => a is IOptLiteralExpr) < 2)
				result = this;
			else
			{
				OptNLiteralExpr n = default(OptNLiteralExpr), n1 = default(OptNLiteralExpr);
				if (PABCSystem.PABCSystem.__TypeCheckAndAssignForIsMatch<OptNLiteralExpr>(Positive[0], ref n))
				{
					PABCSystem_implementation______.PABCSystem_implementation______.Deconstruct<OptNLiteralExpr>(n, ref n1);
					OptOPowExpr res = new OptOPowExpr();
					OptNLiteralExpr z = new OptNLiteralExpr(n1.res);
					// Reserves slot 0 for the base. It is filled with the folded constant after
					// the loop.
					res.Positive.Add(null);
					foreach (var i in System.Linq.Enumerable.Skip<OptExprBase>(Positive, 1))
					{
						OptNLiteralExpr x = default(OptNLiteralExpr), x1 = default(OptNLiteralExpr);
						if (PABCSystem.PABCSystem.__TypeCheckAndAssignForIsMatch<OptNLiteralExpr>(i, ref x))
						{
							PABCSystem_implementation______.PABCSystem_implementation______.Deconstruct<OptNLiteralExpr>(x, ref x1);
							// Here the base literal is raised to each constant exponent in turn.
							// This is valid because (a^b)^c = a^(b*c).
							z.res = PABCSystem.PABCSystem.Power(z.res, x1.res);
						}
						else
							res.Positive.Add(i);
					}
					res.Positive[0] = z;
					result = res;
				}
				else
				{
					OptOPowExpr res = new OptOPowExpr();
					double c = 1;
					res.Positive.Add(Positive[0]);
					foreach (var i in System.Linq.Enumerable.Skip<OptExprBase>(Positive, 1))
					{
						OptNLiteralExpr x = default(OptNLiteralExpr), x1 = default(OptNLiteralExpr);
						if (PABCSystem.PABCSystem.__TypeCheckAndAssignForIsMatch<OptNLiteralExpr>(i, ref x))
						{
							PABCSystem_implementation______.PABCSystem_implementation______.Deconstruct<OptNLiteralExpr>(x, ref x1);
							c *= x1.res;
						}
						else
							res.Positive.Add(i);
					}
					if (c != 1)
						res.Positive.Add(new OptNLiteralExpr(c));
					result = res;
				}
			}
			return result;
        }

        /// <summary>
        /// Метод, вычисляющий данное выражение. Внутренний метод
        /// </summary>
		internal void Calc()
		{
			double exponent = 1;
			int last = Positive.Count - 1;
			int k = 1;
			if (k <= last)
				do
				{
					var v = Positive[k].GetRes();
					if (null == v)
						exponent = 0;
					else if (v is string)
						throw new CannotPowStringException(this);
					else
						exponent *= (double)v;
					k += 1;
				} while (!(k > last));
			var v1 = Positive[0].GetRes();
			if (null == v1)
				v1 = 0.0;
			else if (v1 is string)
				throw new CannotPowStringException(this);
			res = PABCSystem.PABCSystem.Power((double)v1, exponent);
		}

        /// <summary>
        /// Метод, возвращающий делегат, вычисляющий операнды и затем само выражение
        /// </summary>
        public override System.Action GetCalc()
		{
			System.Action result = default(System.Action);
			foreach (var par in Positive)
				result += par.GetCalc();
			result += Calc;
			return result;
		}

        /// <summary>
        /// Возвращает строковое представление выражения и используемых в нём других выражений
        /// </summary>
        public override string ToString()
        {
			return string.Format("PowExpr({0}^[{1}])", System.Linq.Enumerable.First<OptExprBase>(Positive), PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(System.Linq.Enumerable.Skip<OptExprBase>(Positive, 1), ","));
		}
	}
}
