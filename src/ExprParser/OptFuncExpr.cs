using System.Linq;

namespace ExprParser
{
    /// <summary>
    /// Внутреннее Li-представление выражения
    /// Указанное выражение является вызовом математической функции с именем name и параметрами par
    /// </summary>
    public abstract class OptNFuncExpr : OptNExprBase, IOptFuncExpr
    {
        /// <summary>
        /// Параметры, передаваемые в функцию name
        /// </summary>
        public OptExprBase[] par;

        /// <summary>
        /// Имя функции
        /// </summary>
        public string name;

        /// <summary>
        /// Метод, возвращающий типы параметров связанной функции
        /// </summary>
        public abstract System.Type[] GetTps();

        /// <summary>
        /// Метод, возвращающий true, если данный параметр является константным выражением оптимизированного уровня
        /// </summary>
        public bool IsLiteralExpr(OptExprBase a)
        {
            return a is IOptLiteralExpr;
        }

        /// <summary>
        /// Метод, проверяющий параметры, передаваемые в функцию
        /// </summary>
        public abstract void CheckParams();

        public void InitName()
        {
            if (string.IsNullOrEmpty(name))
                name = "";
        }

        public OptNFuncExpr()
        {
            InitName();
        }

        /// <summary>
        /// Проверяет количество параметров и совпадение их типов с типами параметров связанной функции
        /// </summary>
        protected internal void CheckParamsBase()
        {
            System.Type[] ps = GetTps();
            // Checks the count before comparing types, so the loop below never reads past either
            // array.
            if (par.Length != ps.Length)
                throw new InvalidFuncParamCountException(this, name, ps.Length, par.Length);
            var last = ps.Length - 1;
            var k = 0;
            if (k <= last)
                do
                {
                    // A parameter whose result type is object passes this check, and its real type
                    // is only known at run time.
                    if (par[k].GetResType() != ps[k] && par[k].GetResType() != typeof(object))
                        throw new InvalidFuncParamTypesException(this, name, k, ps[k], par[k].GetResType());
                    k += 1;
                } while (!(k > last));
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
            var last = par.Length - 1;
            var k = 0;
            if (k <= last)
                do
                {
                    // Each parameter is replaced by the node it returns, because an unbound
                    // variable turns itself into a new bound or literal node.
                    par[k] = par[k].FixVarExprs(sn, ss, so, nn, ns, no) as OptExprBase;
                    k += 1;
                } while (!(k > last));
            return this;
        }

        /// <summary>
        /// Метод, возвращающий делегат, вычисляющий параметры функции
        /// </summary>
        public override System.Action GetCalc()
        {
            // Combines only the parameter steps. A subclass must append its own computing step, or
            // res will never be set.
            System.Action result = default(System.Action);
            foreach (var par1 in par)
                result += par1.GetCalc();
            return result;
        }

        /// <summary>
        /// Метод, создающий лучшее представление данного выражения (лучшее с точки зрения времени вычислений)
        /// Сначала оптимизирует параметры, затем проверяет их; если все параметры константны, возвращает константу
        /// </summary>
        public override IOptExpr Optimize()
        {
            var last = par.Length - 1;
            var k = 0;
            if (k <= last)
                do
                {
                    // Optimizes, flattens nested powers and then optimizes again, so constants
                    // exposed by the flattening are folded too.
                    par[k] = (par[k].Optimize()).Openup().Optimize() as OptExprBase;
                    k += 1;
                } while (!(k > last));
            // Parameters are checked after they are optimized, so the types checked are those of
            // the final nodes.
            CheckParams();
            // With zero parameters All returns true, so a function that takes no arguments is
            // folded to a constant.
            if (par.All(par1 => par1 is IOptLiteralExpr))
            {
                OptNLiteralExpr lit = new OptNLiteralExpr();
                // Runs the whole call once now. This relies on GetCalc including the function step
                // that sets res.
                GetCalc()();
                lit.res = res;
                return lit;
            }
            else
                return this;
        }

        /// <summary>
        /// Возвращает строковое представление выражения и используемых в нём других выражений
        /// </summary>
        public override string ToString()
        {
            return "{n}" + string.Format("{0}({1})", name,
                 PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(par, ","));
        }
    }

    /// <summary>
    /// Внутреннее Li-представление выражения
    /// Указанное выражение является вызовом строковой функции с именем name и параметрами par
    /// </summary>
    public abstract class OptSFuncExpr : OptSExprBase, IOptFuncExpr
    {
        /// <summary>
        /// Параметры, передаваемые в функцию name
        /// </summary>
        public OptExprBase[] par;

        /// <summary>
        /// Имя функции
        /// </summary>
        public string name;

        /// <summary>
        /// Метод, возвращающий типы параметров связанной функции
        /// </summary>
        public abstract System.Type[] GetTps();

        /// <summary>
        /// Метод, возвращающий true, если данный параметр является константным выражением оптимизированного уровня
        /// </summary>
        public bool IsLiteralExpr(OptExprBase a)
        {
            return a is IOptLiteralExpr;
        }

        /// <summary>
        /// Метод, проверяющий параметры, передаваемые в функцию
        /// </summary>
        public abstract void CheckParams();

        public void InitName()
        {
            if (string.IsNullOrEmpty(name))
                name = "";
        }

        public OptSFuncExpr()
        {
            InitName();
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
            var last = par.Length - 1;
            int k = 0;
            if (k <= last)
                do
                {
                    // Each parameter is replaced by the node FixVarExprs returns, as in the
                    // numeric version.
                    par[k] = par[k].FixVarExprs(sn, ss, so, nn, ns, no) as OptExprBase;
                    k += 1;
                } while (!(k > last));
            return this;
        }

        /// <summary>
        /// Метод, возвращающий делегат, вычисляющий параметры функции
        /// </summary>
        public override System.Action GetCalc()
        {
            System.Action result = default(System.Action);
            foreach (var par1 in par)
                result += par1.GetCalc();
            return result;
        }

        /// <summary>
        /// Метод, создающий лучшее представление данного выражения (лучшее с точки зрения времени вычислений)
        /// Сначала оптимизирует параметры, затем проверяет их; если все параметры константны, возвращает константу
        /// </summary>
        public override IOptExpr Optimize()
        {
            var last = par.Length - 1;
            var k = 0;
            if (k <= last)
                do
                {
                    // Optimizes, flattens and optimizes again, so nested powers are folded before
                    // the parameters are checked.
                    par[k] = (par[k].Optimize()).Openup().Optimize() as OptExprBase;
                    k += 1;
                } while (!(k > last));
            CheckParams();
            // If there are no parameters or every parameter is a literal, the call is evaluated
            // once here and replaced by a string constant.
            if (par.All(par1 => par1 is IOptLiteralExpr))
            {
                OptSLiteralExpr lit = new OptSLiteralExpr();
                GetCalc()();
                lit.res = res;
                return lit;
            }
            else
                return this;
        }

        /// <summary>
        /// Возвращает строковое представление выражения и используемых в нём других выражений
        /// </summary>
        public override string ToString()
        {
            return "{s}" + string.Format("{0}({1})", name,
                 PABCSystem_implementation______.PABCSystem_implementation______.JoinIntoString(par, ","));
        }
	}
}
