using System;
using System.Collections.Generic;
using ExprParser;


namespace ExprParser_implementation______
{
    /// <summary>
    /// Предоставляет информацию о местоположении элемента в выражении
    /// </summary>
	public struct ExprCoord
    {
        /// <summary>
        /// Операция, стоящая перед данным элементом
        /// </summary>
        public ArithOp Op;

        /// <summary>
        /// Указывает начало элемента в строке
        /// </summary>
        public int Start;

        /// <summary>
        /// Указывает конец элемента в строке (включительно): str.Substring(Start, End - Start + 1)
        /// </summary>
        public int End;

        public void Reset()
        {
        }

        public void Clear()
        {
        }
    }
	
    public class SimpleOperand
    {
        /// <summary>
        /// Текст выражения / константы / переменной
        /// </summary>
		public string text;

        public void InitText()
        {
            if (string.IsNullOrEmpty(text))
                text = "";
        }

        public SimpleOperand(string _text)
        {
            InitText();
            text = _text;
        }

        public Tuple<ArithOp, ExprParser.Expr> ResolveExpr(ExprCoord coord)
        {
            return Tuple.Create<ArithOp, ExprParser.Expr>(coord.Op, ExprParser_implementation______.GetSimpleExpr(text, coord));
        }

        protected internal SimpleOperand()
        {
            InitText();
        }
    }

    /// <summary>
    /// Хранит текущую позицию в разбираемой строке
    /// </summary>
    public class CoordCounter
    {
        /// <summary>
        /// Текущая позиция в разбираемой строке
        /// </summary>
		public int Index;

        public void Init()
        {
        }

        public CoordCounter(int _i1)
        {
            Init();
            Index = _i1;
        }

        protected internal CoordCounter()
        {
            Init();
        }
    }

    /// <summary>
    /// Собирает координаты элементов выражения по мере разбора
    /// </summary>
    public class CoordTracker
    {
        public CoordCounter Counter;
        public System.Collections.Generic.List<ExprCoord> Coords;
        public ExprCoord curr;

        public void ResetCurrent()
        {
            curr.Reset();
        }

        public CoordTracker()
        {
            // Counter and Coords are not created here, so both must be assigned before
            // CommitCurrent is called.
            ResetCurrent();
        }

        public void CommitCurrent(ArithOp Op)
        {
            // Ends the current element one character before the operator, with End inclusive. The
            // next element starts just after the operator.
            curr.End = Counter.Index - 1;
            Coords.Add(curr);
            // Moves the counter past the operator character so the next element starts after it.
            Counter.Index = Counter.Index + 1;
            curr.Start = Counter.Index;
            curr.Op = Op;
        }
    }
}
