namespace ExprParser
{
    /// <summary>
    /// Внутреннее Li-представление выражения
    /// Указанное выражение получает переменную из массива source[id]
    /// Данный вариант применяется при вычислении оптимизированного O-выражения
    /// </summary>
    public class OptNVarExpr : OptNExprBase, IOptVarExpr
    {
        /// <summary>
        /// Массив со значениями используемых переменных
        /// </summary>
		public double[] source;

        /// <summary>
        /// Идентификатор переменной (индекс в массиве source)
        /// </summary>
		public int id;

        public void InitVar()
        {
        }

        public OptNVarExpr()
        {
            InitVar();
        }

        /// <summary>
        /// Метод, вычисляющий данное выражение
        /// </summary>
        public void Calc()
        {
            // Reads the slot on every evaluation, so a new value written into source between runs
            // is seen without rebuilding the tree. Throws if source is null or id is outside the
            // array.
            res = source[id];
        }

        /// <summary>
        /// Метод, возвращающий делегат, вычисляющий результат выражения
        /// </summary>
		public override System.Action GetCalc()
		{
			// Returns only this node's own step; a variable has no operands that must be computed
			// first.
			return new System.Action(Calc);
		}

        /// <summary>
        /// Возвращает строковое представление выражения и используемых в нём других выражений
        /// </summary>
        public override string ToString()
        {
			// The text shows the slot index, not the variable name, so num_var[2] means source[2]
			// of the numeric array.
			return string.Format("num_var[{0}]", id);
		}
	}

    /// <summary>
    /// Внутреннее Li-представление выражения
    /// Указанное выражение получает переменную из массива source[id]
    /// Данный вариант применяется при вычислении оптимизированного O-выражения
    /// </summary>
    public class OptSVarExpr : OptSExprBase, IOptVarExpr
    {
        /// <summary>
        /// Массив со значениями используемых переменных
        /// </summary>
		public string[] source;

        /// <summary>
        /// Идентификатор переменной (индекс в массиве source)
        /// </summary>
		public int id;

        public void InitVar()
        {
        }

        public OptSVarExpr()
        {
            InitVar();
        }

        /// <summary>
        /// Метод, вычисляющий данное выражение
        /// </summary>
        public void Calc()
        {
            // Reads the string slot on each run; the value is whatever the wrapper last wrote
            // there, which is "" for a variable missing from the supplied values.
            res = source[id];
        }

        /// <summary>
        /// Метод, возвращающий делегат, вычисляющий результат выражения
        /// </summary>
		public override System.Action GetCalc()
		{
			return new System.Action(Calc);
		}

        /// <summary>
        /// Возвращает строковое представление выражения и используемых в нём других выражений
        /// </summary>
        public override string ToString()
        {
			// Like the numeric form, this prints the slot index rather than the name.
			return string.Format("str_var[{0}]", id);
		}
	}

    /// <summary>
    /// Внутреннее Li-представление выражения
    /// Указанное выражение получает переменную из массива source[id]
    /// Данный вариант применяется при вычислении оптимизированного O-выражения
    /// </summary>
    public class OptOVarExpr : OptOExprBase, IOptVarExpr
    {
        /// <summary>
        /// Массив со значениями используемых переменных
        /// </summary>
		public object[] source;

        /// <summary>
        /// Идентификатор переменной (индекс в массиве source)
        /// </summary>
		public int id;

        public void InitVar()
        {
        }

        public OptOVarExpr()
        {
            InitVar();
        }

        /// <summary>
        /// Метод, вычисляющий данное выражение
        /// </summary>
        public void Calc()
        {
            // The slot can hold a double, a string or null, depending on which dictionary supplied
            // the name when the wrapper filled the array.
            res = source[id];
        }

        /// <summary>
        /// Метод, возвращающий делегат, вычисляющий результат выражения
        /// </summary>
		public override System.Action GetCalc()
		{
			return new System.Action(Calc);
		}

        /// <summary>
        /// Возвращает строковое представление выражения и используемых в нём других выражений
        /// </summary>
        public override string ToString()
        {
			// Prints the slot index of the object array, for example obj_var[0].
			return string.Format("obj_var[{0}]", id);
		}
	}

    /// <summary>
    /// Внутреннее Li-представление выражения
    /// Указанное выражение ищет переменную с именем name и при обнаружении делает
    /// себя обычным OptNVarExpr
    /// Является временным и заменяется методом FixVarExprs при оптимизации
    /// </summary>
    public class UnOptNVarExpr : OptNExprBase, IOptVarExpr
    {
        /// <summary>
        /// Имя переменной, с которым это выражение представляет себя
        /// То есть для name='x' выражение UnOptNVarExpr(name='x') представляет только переменную 'x'
        /// </summary>
		public string name;

        public void InitName()
        {
            // Makes the default constructor leave name as "" rather than null.
            if (string.IsNullOrEmpty(name))
                name = "";
        }

        /// <summary>
        /// Метод, заменяющий себя выражением более позднего этапа на основе массивов переменных
        /// Также осуществляет привязку выражения к переменной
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
			// Matching is by exact, case-sensitive name, and the first occurrence in nn gives the
			// index. For nn = ["x","y"] and name "y", id is 1.
			int id = nn.IndexOf(name);
            // An unknown name is folded into the constant 0 and is no longer bound to any array,
            // so giving it a value later has no effect.
            if (id == -1)
                return new OptNLiteralExpr(0);
            var res = new OptNVarExpr();
			// Stores a reference to sn rather than a copy, so the wrapper can write new values
			// into the same array before each run.
			res.source = sn;
			res.id = id;
			return res;
		}

        protected internal UnOptNVarExpr()
        {
            InitName();
        }

        /// <summary>
        /// Возвращает строковое представление выражения и используемых в нём других выражений
        /// </summary>
        public override string ToString()
        {
			// The name is not printed here because the node is not yet bound to a slot.
			return string.Format("int_var[?]");
		}

        /// <summary>
        /// Создаёт экземпляр выражения на основе его имени.
        /// </summary>
		public UnOptNVarExpr(string name)
		{
			// InitName runs before the assignment, so this constructor can still leave name null
			// when it is given null.
			InitName();
			this.name = name;
		}
	}

    /// <summary>
    /// Внутреннее Li-представление выражения
    /// Указанное выражение ищет переменную с именем name и при обнаружении делает
    /// себя обычным OptSVarExpr
    /// Является временным и заменяется методом FixVarExprs при оптимизации
    /// </summary>
    public class UnOptSVarExpr : OptSExprBase, IOptVarExpr
    {
        /// <summary>
        /// Имя переменной, с которым это выражение представляет себя
        /// То есть для name='x' выражение UnOptSVarExpr(name='x') представляет только переменную 'x'
        /// </summary>
		public string name;

        public void InitName()
        {
            if (string.IsNullOrEmpty(name))
                name = "";
        }

        /// <summary>
        /// Метод, заменяющий себя выражением более позднего этапа на основе массивов переменных
        /// Также осуществляет привязку выражения к переменной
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
			// The lookup uses the string name list ns, so a name that appears only among the
			// numeric names is not found here.
			int id = ns.IndexOf(name);
            // An unknown string variable becomes the empty-string constant.
            if (id == -1)
                return new OptSLiteralExpr("");
            var res = new OptSVarExpr();
			res.source = ss;
			res.id = id;
			return res;
		}

        protected internal UnOptSVarExpr()
        {
            InitName();
        }

        /// <summary>
        /// Возвращает строковое представление выражения и используемых в нём других выражений
        /// </summary>
        public override string ToString()
        {
			return string.Format("str_var[?]");
		}

        /// <summary>
        /// Создаёт экземпляр выражения на основе его имени.
        /// </summary>
		public UnOptSVarExpr(string name)
		{
			// InitName runs before the assignment, so passing null leaves name null.
			InitName();
			this.name = name;
		}
	}

    /// <summary>
    /// Внутреннее Li-представление выражения
    /// Указанное выражение ищет переменную с именем name и при обнаружении делает
    /// себя обычным OptOVarExpr
    /// Является временным и заменяется методом FixVarExprs при оптимизации
    /// </summary>
    public class UnOptOVarExpr : OptOExprBase, IOptVarExpr
    {
        /// <summary>
        /// Имя переменной, с которым это выражение представляет себя
        /// То есть для name='x' выражение UnOptOVarExpr(name='x') представляет только переменную 'x'
        /// </summary>
		public string name;

        public void InitName()
        {
            if (string.IsNullOrEmpty(name))
                name = "";
        }

        /// <summary>
        /// Метод, заменяющий себя выражением более позднего этапа на основе массивов переменных
        /// Также осуществляет привязку выражения к переменной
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
			// The lookup uses the list no, and its index selects the slot in so.
			int id = no.IndexOf(name);
            // An unknown object variable becomes the null object, as a name given no value does.
            if (id == -1)
                return new OptNullLiteralExpr();
			OptOVarExpr res = new OptOVarExpr();
			res.source = so;
			res.id = id;
			return res;
		}

        protected internal UnOptOVarExpr()
        {
            InitName();
        }

        /// <summary>
        /// Возвращает строковое представление выражения и используемых в нём других выражений
        /// </summary>
        public override string ToString()
        {
			return string.Format("obj_var[?]");
		}

        /// <summary>
        /// Создаёт экземпляр выражения на основе его имени.
        /// </summary>
		public UnOptOVarExpr(string name)
		{
			// InitName runs before the assignment, so passing null leaves name null.
			InitName();
			this.name = name;
		}
	}

}
