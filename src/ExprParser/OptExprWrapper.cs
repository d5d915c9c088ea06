using System.Collections.Generic;

namespace ExprParser
{
    /// <summary>
    /// Внутреннее Li-представление выражения-обертки
    /// Указанное выражение хранит в себе другое выражение и коллекцию переменных, которые это выражение использует
    /// В итоге данное выражение является IExpr и способно вычислить с заданными числовыми или строковыми переменными свое выражение
    /// </summary>
    public abstract class OptExprWrapper : IExpr
    {
        /// <summary>
        /// Список имён числовых переменных
        /// Если имя переменной не содержится в этом списке, то переменная считается несвязанной
        /// </summary>
        public List<string> n_vars_names;

        /// <summary>
        /// Список имён строковых переменных
        /// Если имя переменной не содержится в этом списке, то переменная считается несвязанной
        /// </summary>
        public List<string> s_vars_names;

        /// <summary>
        /// Список имён переменных-объектов
        /// Если имя переменной не содержится в этом списке, то переменная считается несвязанной
        /// </summary>
        public List<string> o_vars_names;

        /// <summary>
        /// Массив значений числовых переменных
        /// </summary>
        public double[] n_vars;

        /// <summary>
        /// Массив значений строковых переменных
        /// </summary>
        public string[] s_vars;

        /// <summary>
        /// Массив значений переменных-объектов
        /// </summary>
        public object[] o_vars;

        /// <summary>
        /// Метод, вычисляющий выражение
        /// </summary>
        public abstract object Calc(System.Collections.Generic.Dictionary<string, double> n_vars, System.Collections.Generic.Dictionary<string, string> s_vars);

        /// <summary>
        /// Процедура, вычисляющая всё выражение после заполнения массивов переменных
        /// </summary>
        public CalcProcedure MainCalcProc;

        public void InitNames()
        {
            n_vars_names = new List<string>();
            s_vars_names = new List<string>();
            o_vars_names = new List<string>();
        }

        public OptExprWrapper()
        {
            InitNames();
        }

        /// <summary>
        /// Возвращает оптимизированное выражение-обертку на основе обычного выражения e с использованием переменных из коллекций n_vars_names и s_vars_names
        /// </summary>
        public static OptExprWrapper FromExpr(Expr e, List<string> n_vars_names, List<string> s_vars_names)
        {
            // Only numeric and string names are passed in. The object names list is filled
            // elsewhere.
            return ExprParser_implementation______.OptConverter.GetOptExprWrapper(e, n_vars_names, s_vars_names);
        }

        /// <summary>
        /// Метод, заполняющий массивы значений переменных из полученных коллекций
        /// и запускающий вычисление оптимизированного выражения
        /// </summary>
        protected internal void StartCalc(System.Collections.Generic.Dictionary<string, double> n_vars, System.Collections.Generic.Dictionary<string, string> s_vars)
        {
            int n_last = n_vars_names.Count - 1;
            var n_index = 0;
            string n_name;
            if (n_index <= n_last)
            {
                do
                {
                    n_name = n_vars_names[n_index];
                    // A name missing from the dictionary gets the value 0. The loop assumes n_vars
                    // has at least as many slots as n_vars_names.
                    this.n_vars[n_index] = n_vars.ContainsKey(n_name) ? n_vars[n_name] : 0;
                    n_index = n_index + 1;
                } while (!(n_index > n_last)); 
            }
            int s_last = s_vars_names.Count - 1;
            var s_index = 0;
            string s_name;
            if (s_index <= s_last)
            {
                do
                {
                    s_name = s_vars_names[s_index];
                    // A missing string variable becomes "", matching the value used for unknown
                    // names.
                    this.s_vars[s_index] = s_vars.ContainsKey(s_name) ? s_vars[s_name] : "";
                    s_index = s_index + 1;
                } while (!(s_index > s_last));
            }
            int o_last = o_vars_names.Count - 1;
            int o_index = 0;
            if (o_index <= o_last)
                do
                {
                    string item = o_vars_names[o_index];
                    // When a name is in both dictionaries, the numeric value wins. A name in
                    // neither gets null, which the object nodes treat as 0.
                    if (n_vars.ContainsKey(item))
                        o_vars[o_index] = n_vars[item];
                    else if (s_vars.ContainsKey(item))
                        o_vars[o_index] = s_vars[item];
                    else
                        o_vars[o_index] = null;
                    o_index += 1;
                } while (!(o_index > o_last));
            // The arrays are filled first because the bound nodes read them while MainCalcProc
            // runs. With no procedure set, Main.res keeps its previous value.
            if (!object.ReferenceEquals(MainCalcProc, null)) 
                MainCalcProc();
        }
    }


    /// <summary>
    /// Внутреннее Li-представление выражения-обертки для числовых выражений
    /// </summary>
    public class OptNExprWrapper : OptExprWrapper
    {
        /// <summary>
        /// Основное выражение
        /// </summary>
        public OptNExprBase Main;

        public void InitWrapper()
        {
        }

        public OptNExprWrapper(OptNExprBase Main)
        {
            InitWrapper();
            this.Main = Main;
        }

        /// <summary>
        /// Метод, вычисляющий данное Li-выражение на основе значения переменных в полученных коллекциях
        /// Если какой-то переменной нет в коллекции, обнуляет её значение при вычислении
        /// </summary>
        public double CalcN(System.Collections.Generic.Dictionary<string, double> n_vars, System.Collections.Generic.Dictionary<string, string> s_vars)
        {
            StartCalc(n_vars, s_vars);
            // Returns the res field that the last run set, so calls on the same wrapper must not
            // overlap.
            return Main.res;
        }

        /// <summary>
        /// Метод, вычисляющий данное Li-выражение на основе значения переменных в полученных коллекциях
        /// Если какой-то переменной нет в коллекции, обнуляет её значение при вычислении
        /// </summary>
        public override object Calc(System.Collections.Generic.Dictionary<string, double> n_vars, System.Collections.Generic.Dictionary<string, string> s_vars)
        {
            return CalcN(n_vars, s_vars);
        }

        protected internal OptNExprWrapper()
        {
            InitWrapper();
        }

        /// <summary>
        /// Возвращает строковое представление выражения
        /// </summary>
        public override string ToString()
        {
            return Main.ToString();
        }
    }

    /// <summary>
    /// Внутреннее Li-представление выражения-обертки для строковых выражений
    /// </summary>
    public class OptSExprWrapper : OptExprWrapper
    {
        /// <summary>
        /// Основное выражение
        /// </summary>
        public OptSExprBase Main;

        public void InitWrapper()
        {
        }

        /// <summary>
        /// Метод, вычисляющий данное Li-выражение на основе значения переменных в полученных коллекциях
        /// Если какой-то переменной нет в коллекции, обнуляет её значение при вычислении
        /// </summary>
        public string CalcN(System.Collections.Generic.Dictionary<string, double> n_vars, System.Collections.Generic.Dictionary<string, string> s_vars)
        {
            StartCalc(n_vars, s_vars);
            return Main.res;
        }

        /// <summary>
        /// Метод, вычисляющий данное Li-выражение на основе значения переменных в полученных коллекциях
        /// Если какой-то переменной нет в коллекции, обнуляет её значение при вычислении
        /// </summary>
        public override object Calc(System.Collections.Generic.Dictionary<string, double> n_vars, System.Collections.Generic.Dictionary<string, string> s_vars)
        {
            return CalcN(n_vars, s_vars);
        }

        protected internal OptSExprWrapper()
        {
            InitWrapper();
        }

        public OptSExprWrapper(OptSExprBase Main)
        {
            InitWrapper();
            this.Main = Main;
        }

        /// <summary>
        /// Возвращает строковое представление выражения
        /// </summary>
        public override string ToString()
        {
            return Main.ToString();
        }
	}

    /// <summary>
    /// Внутреннее Li-представление выражения-обертки для выражений типа OBJECT
    /// </summary>
    public class OptOExprWrapper : OptExprWrapper
    {
        /// <summary>
        /// Основное выражение
        /// </summary>
        public OptOExprBase Main;

        public void InitWrapper()
        {
        }

        protected internal OptOExprWrapper()
        {
            InitWrapper();
        }

        public OptOExprWrapper(OptOExprBase Main)
        {
            InitWrapper();
            this.Main = Main;
        }

        /// <summary>
        /// Метод, вычисляющий данное Li-выражение на основе значения переменных в полученных коллекциях
        /// Если какой-то переменной нет в коллекции, обнуляет её значение при вычислении
        /// </summary>
        public override object Calc(System.Collections.Generic.Dictionary<string, double> n_vars, System.Collections.Generic.Dictionary<string, string> s_vars)
        {
            StartCalc(n_vars, s_vars);
            // GetRes boxes the result, which can be a double, a string or null.
            return Main.GetRes();
        }

        /// <summary>
        /// Возвращает строковое представление выражения
        /// </summary>
        public override string ToString()
        {
            return Main.ToString();
        }
    }
}
