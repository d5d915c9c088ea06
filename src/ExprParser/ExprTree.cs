/*
 * Builds expression trees from text and defines numeric and string sum nodes that can be
 * simplified and evaluated. FromString scans a 1-based, inclusive range of the text and records
 * one coordinate per top-level operand through a CoordTracker. It then hands those coordinates to
 * the parser implementation, which builds the Expr nodes. The Opt* nodes form a separate tree:
 * Optimize folds literals, Openup flattens nested sums, FixVarExprs passes variable tables down,
 * and GetCalc chains each child's calculation before the node's own Calc, so that every res is
 * filled bottom-up. Parsed Expr nodes throw if Calc is called on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PABCSystem;
using ExprParser_implementation______;
using ParserImpl = ExprParser_implementation______.ExprParser_implementation______;
using PABCImpl = PABCSystem_implementation______.PABCSystem_implementation______;
namespace ExprParser
{
	public class ExpectedNumValueException: ExprCompilingException
	{
		public void InitDefaults() {}
		protected internal ExpectedNumValueException() {InitDefaults();}
	}
	public abstract class Expr: IExpr
	{
		public void InitBase() {}
		public Expr() {InitBase();}
		/// <summary>
		/// i1 and i2 are 1-based inclusive bounds, so every read uses text[counter.Index - 1].
		/// Counter and coordinate list are shared with the tracker, so the tracker sees every index
		/// move made here.
		/// </summary>
		public static Expr FromString(string text, int i1, int i2)
		{
			var result= default(Expr);
			List<ExprCoord> cl = default(List<ExprCoord>);
			var counter= new CoordCounter(i1);
			var tracker= new CoordTracker();
			tracker.Counter= counter;
			cl= new List<ExprCoord>();
			tracker.Coords= cl;
			// Start past end means nothing to parse, e.g. i1=5, i2=4.
			if (counter.Index > i2)
				throw new EmptyExprException(text, counter.Index);
			{
				// Only the first character may be a sign. A '+' is dropped, while a '-' marks the
				// first operand as negated; in both cases the operand starts after the sign.
				var first = text[counter.Index - 1];
				if (first.Equals('+'))
				{
					tracker.curr.Op= ArithOp.none;
					counter.Index+= 1;
					tracker.curr.Start= counter.Index;
				}
				else 
					if (first.Equals('-'))
				{
					tracker.curr.Op= ArithOp.minus;
					counter.Index+= 1;
					tracker.curr.Start= counter.Index;
				}
				else 
					if (first.Equals('"'))
				{
					tracker.curr.Op= ArithOp.none;
					tracker.curr.Start= counter.Index;
					// A leading string literal keeps its opening quote in the operand, and the
					// scan jumps just past the closing quote that FindNext locates.
					counter.Index= ParserImpl.FindNext(text, counter.Index + 1, '"') + 1;
				}
				else 
					if (PABCImpl.IsDigit(first) || PABCImpl.IsLetter(first) || first=='_' || first=='(' || first==')')
				{
					tracker.curr.Op= ArithOp.none;
					tracker.curr.Start= counter.Index;
				}
				else 
					throw new InvalidCharException(text, counter.Index);
			}
			// Each top-level operator character is passed with its ArithOp to
			// tracker.CommitCurrent. The operator cases below do not move counter.Index
			// themselves.
			var addcoord= new OpAccumulator(tracker.CommitCurrent);
			while (true)
			{
				// The loop must land exactly on i2+1. A jump past it, such as a closing quote or
				// paren found beyond i2, throws instead of reading outside the range.
				if (counter.Index == i2 + 1)
					break;
				if (counter.Index > i2 + 1)
					throw new ReadingOutOfRangeException(text, counter.Index);
				switch (text[counter.Index - 1])
				{
					case '(' :
						// Parenthesised text is skipped whole, so in "a*(b+c)" the '+' never
						// splits an operand.
						counter.Index= ParserImpl.FindNext(text, counter.Index + 1, ')') + 1;
						break;
					case '"' :
						counter.Index= ParserImpl.FindNext(text, counter.Index + 1, '"') + 1;
						break;
					case '+' :
						addcoord(ArithOp.plus);
						break;
					case '-' :
						addcoord(ArithOp.minus);
						break;
					case '*' :
						addcoord(ArithOp.mlt);
						break;
					case '/' :
						addcoord(ArithOp.divide);
						break;
					case '^' :
						addcoord(ArithOp.pow);
						break;
					default:
						counter.Index+= 1;
						break;
				}
			}
			// The last operand always ends at i2 and is added here, so cl holds at least one
			// coordinate.
			tracker.curr.End= i2;
			cl.Add(tracker.curr);
			// Several operands go to ParseOrderedOps. A lone negated operand such as "-x" becomes
			// a PlusExpr with x only in Negative, i.e. 0 - x.
			if (cl.Count > 1)
				result= ParserImpl.ParseOrderedOps(text, cl);
			else 
				if (cl[0].Op == ArithOp.minus)
			{
				var _plus= new PlusExpr();
				_plus.Negative.Add(ParserImpl.GetSimpleExpr(text, cl[0]));
				result= _plus;
			}
			else 
				result= ParserImpl.GetSimpleExpr(text, cl[0]);
			return result;
		}
		public static Expr FromString(string text)
		{return FromString(text, 1, text.Length);}
		/// <summary>
		/// Parsed trees are not evaluated; calling this always throws.
		/// </summary>
		public object Calc(Dictionary<string, double> n_vars, Dictionary<string, string> s_vars)
		{
			throw new CannotCalcLoadedExpr();
		}
	}
	public class NLiteralExpr: Expr
	{
		internal double val = default(double);
		public void InitValue() {}
		protected internal NLiteralExpr() {InitValue();}
		internal NLiteralExpr(double val) {
			InitValue();
			this.val= val;
		}
		public override string ToString()
		{
			// Formats with the current culture, unlike the Opt literals, which use NumFormat.
			return string.Format("{0}", val);
		}
	}
	public class SLiteralExpr: Expr
	{
		internal string val = default(string);
		/// <summary>
		/// Runs before the constructor assigns val, so only the parameterless constructor is left
		/// with "".
		/// </summary>
		public void InitValue()
		{
			if (string.IsNullOrEmpty(val))
				val= "";
		}
		protected internal SLiteralExpr() {InitValue();}
		internal SLiteralExpr(string val) {
			InitValue();
			this.val= val;
		}
		public override string ToString()
		{
			return string.Format("\"{0}\"", val);
		}
	}
	/// <summary>
	/// Two operand lists whose meaning depends on the subclass: added/subtracted terms in PlusExpr,
	/// multiplied/divided factors in MltExpr.
	/// </summary>
	public abstract class ComplexExpr: Expr
	{
		internal List<Expr> Positive = default(List<Expr>);
		internal List<Expr> Negative = default(List<Expr>);
		public void InitLists()
		{
			Positive= new List<Expr>();
			Negative= new List<Expr>();
		}
		public ComplexExpr() {InitLists();}
	}
	public class PlusExpr: ComplexExpr
	{
		public void InitTerms() {}
		public PlusExpr() {InitTerms();}
		public override string ToString()
		{
			return string.Format("(+[{0}]-[{1}])", PABCImpl.JoinIntoString(Positive, "+"), PABCImpl.JoinIntoString(Negative, "+"));
		}
	}
	public class MltExpr: ComplexExpr
	{
		public void InitFactors() {}
		public MltExpr() {InitFactors();}
		public override string ToString()
		{
			return string.Format("(*[{0}]/[{1}])", PABCImpl.JoinIntoString(Positive, "*"), PABCImpl.JoinIntoString(Negative, "*"));
		}
	}
	public class PowExpr: ComplexExpr
	{
		public void InitPowers() {}
		public PowExpr() {InitPowers();}
		public override string ToString()
		{
			// Positive[0] is the base and the remaining items are exponents. First() throws on an
			// empty list.
			return string.Format("PowExpr({0}^[{1}])", Positive.First(), PABCImpl.JoinIntoString(Positive.Skip(1), ","));
		}
	}
	public class FuncExpr: Expr
	{
		internal string name = default(string);
		internal Expr[] Arguments = default(Expr[]);
		public void InitFunc()
		{
			if (string.IsNullOrEmpty(name))
				name= "";
		}
		protected internal FuncExpr() {InitFunc();}
		/// <summary>
		/// Each argument string is parsed recursively with FromString, so a bad argument throws out
		/// of this constructor.
		/// </summary>
		internal FuncExpr(string name, string[] par) {
			InitFunc();
			this.name= name;
			this.Arguments= PABCImpl.ConvertAll<string, Expr>(par, 
				a => Expr.FromString(a)
			);
		}
		public override string ToString()
		{
			return string.Format("{0}({1})", name, PABCImpl.JoinIntoString(Arguments, ","));
		}
	}
	public class VarExpr: Expr
	{
		internal string name = default(string);
		public void InitVar()
		{
			if (string.IsNullOrEmpty(name))
				name= "";
		}
		protected internal VarExpr() {InitVar();}
		internal VarExpr(string name) {
			InitVar();
			this.name= name;
		}
		public override string ToString()
		{
			return string.Format("{0}", name);
		}
	}
	/// <summary>
	/// The defaults return the node unchanged and a null calculation. A null delegate adds nothing
	/// when parents combine calculations with +=, so literal leaves cost nothing at evaluation
	/// time.
	/// </summary>
	public abstract class OptExprBase: IOptExpr
	{
		/// <summary>
		/// A freshly constructed NumberFormatInfo is culture-independent, so numbers print with '.'
		/// whatever the current culture is.
		/// </summary>
		protected internal static System.Globalization.NumberFormatInfo NumFormat = new System.Globalization.NumberFormatInfo();
		public void InitOpt() {}
		public OptExprBase() {InitOpt();}
		public abstract object GetRes();
		public abstract Type GetResType();
		internal Type GetRuntimeType()
		{
			return GetType();
		}
		internal Type DebugType
		{
			get
			{
				return GetRuntimeType();
			}
		}
		public virtual IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, List<string> nn, List<string> ns, List<string> no)
		{
			return this;
		}
		public virtual IOptExpr Openup()
		{
			return this;
		}
		public virtual IOptExpr Optimize()
		{
			return this;
		}
		public virtual Action GetCalc()
		{
			return null;
		}
		/// <summary>
		/// The wrapped action is passed on only when ifnot is non-null; otherwise OptFunc_DeflyNum
		/// gets null.
		/// </summary>
		protected internal static OptExprBase AsDefinitelyNumExpr(OptExprBase o, Action ifnot)
		{
			return new OptFunc_DeflyNum(new OptExprBase[]{o}, ifnot != null ? new ActionWrapper(ifnot.Invoke) : null);
		}
	}
	public abstract class OptNExprBase: OptExprBase
	{
		/// <summary>
		/// Filled by Calc or set by a literal constructor. GetRes boxes it.
		/// </summary>
		public double res = default(double);
		public void InitNum() {}
		public OptNExprBase() {InitNum();}
		public override object GetRes()
		{return res;}
		public override Type GetResType()
		{return typeof(double);}
	}
	public abstract class OptSExprBase: OptExprBase
	{
		public string res = default(string);
		public void InitStr()
		{
			if (string.IsNullOrEmpty(res))
				res= "";
		}
		public OptSExprBase() {InitStr();}
		public override object GetRes()
		{return res;}
		public override Type GetResType()
		{return typeof(string);}
	}
	public abstract class OptOExprBase: OptExprBase
	{
		public object res = default(object);
		public void InitObj() {}
		public OptOExprBase() {InitObj();}
		public override object GetRes()
		{return res;}
		public override Type GetResType()
		{return typeof(object);}
	}
	public class OptNLiteralExpr: OptNExprBase, IOptLiteralExpr
	{
		public void InitLiteral() {}
		protected internal OptNLiteralExpr() {InitLiteral();}
		public OptNLiteralExpr(double val) {
			InitLiteral();
			res= val;
		}
		public override string ToString()
		{
			return res.ToString(NumFormat);
		}
	}
	public class OptSLiteralExpr: OptSExprBase, IOptLiteralExpr
	{
		public void InitLiteral() {}
		protected internal OptSLiteralExpr() {InitLiteral();}
		public OptSLiteralExpr(string val) {
			InitLiteral();
			res= val;
		}
		public override string ToString()
		{
			// Long strings are cut to 100 characters plus the full length; a 250-character value
			// prints its first 100 characters followed by [250].
			return res.Length >= 100 ? string.Format("\"{0}...\"[{1}]", res.Substring(0, 100), res.Length) : string.Format("\"{0}\"", res);
		}
	}
	public class OptNullLiteralExpr: OptOExprBase, IOptLiteralExpr
	{
		public void InitNull() {}
		public OptNullLiteralExpr() {
			InitNull();
			res= null;
		}
		public override string ToString()
		{
			return "null";
		}
	}
	public class OptNNPlusExpr: OptNExprBase, IOptPlusExpr
	{
		public List<OptNExprBase> Positive = default(List<OptNExprBase>);
		public List<OptNExprBase> Negative = default(List<OptNExprBase>);
		public void InitSums()
		{
			Positive= new List<OptNExprBase>();
			Negative= new List<OptNExprBase>();
		}
		public OptNNPlusExpr() {InitSums();}
		/// <summary>
		/// Each child is optimized, opened up and optimized again, so nested sums are flattened
		/// before literals are counted. All-literal input, including empty lists, collapses to one
		/// literal. Fewer than two literals leaves nothing to merge. Otherwise the literals merge
		/// into one: 2 + x + 1 - 5 gives x with a trailing literal -2.
		/// </summary>
		public override IOptExpr Optimize()
		{
			var result= default(IOptExpr);
			IEnumerable<OptNExprBase> all = default(IEnumerable<OptNExprBase>);
			 int literals = default(int);
			{
				int n = Positive.Count - 1;
				for (int i = 0; i <= n; ++i)
					Positive[i]= Positive[i].Optimize().Openup().Optimize() as OptNExprBase;
			}
			{
				int n = Negative.Count - 1;
				for (int i = 0; i <= n; ++i)
					Negative[i]= Negative[i].Optimize().Openup().Optimize() as OptNExprBase;
			}
			all= Positive.Concat(Negative);
			literals= all.Count(a => a is IOptLiteralExpr);
			if (literals == (Positive.Count + Negative.Count))
			{
				var _result= new OptNLiteralExpr();
				foreach (var term in Positive)
					_result.res+= term.res;
				foreach (var term in Negative)
					_result.res-= term.res;
				result= _result;
			}
			else 
				if (literals < 2)
				result= this;
			else 
			{
				var r= new OptNNPlusExpr();
				 double l = 0;
				foreach (var a in Positive)
					if (a is IOptLiteralExpr)
						l+= a.res;
					else 
						r.Positive.Add(a);
				foreach (var a in Negative)
					if (a is IOptLiteralExpr)
						l-= a.res;
					else 
						r.Negative.Add(a);
				// A zero total is dropped, so 3 - 3 + x keeps only x, still inside a sum node.
				if (l != 0)
					r.Positive.Add(new OptNLiteralExpr(l));
				result= r;
			}
			return result;
		}
		public IEnumerable<OptExprBase> GetPositive()
		{
			return Positive.Cast<OptExprBase>();
		}
		public IEnumerable<OptExprBase> GetNegative()
		{
			return Negative.Cast<OptExprBase>();
		}
		/// <summary>
		/// Children are replaced in place by whatever they return, and the same tables go to every
		/// child.
		/// </summary>
		public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, List<string> nn, List<string> ns, List<string> no)
		{
			{
				int n = Positive.Count - 1;
				for (int i = 0; i <= n; ++i)
					Positive[i]= Positive[i].FixVarExprs(sn, ss, so, nn, ns, no) as OptNExprBase;
			}
			{
				int n = Negative.Count - 1;
				for (int i = 0; i <= n; ++i)
					Negative[i]= Negative[i].FixVarExprs(sn, ss, so, nn, ns, no) as OptNExprBase;
			}
			return this;
		}
		/// <summary>
		/// Children open first, so flattening works bottom-up. A numeric sum under Positive keeps
		/// its signs, while one under Negative has them swapped: a - (b - c) becomes a + c - b.
		/// Other IOptPlusExpr children are kept whole.
		/// </summary>
		public override IOptExpr Openup()
		{
			var result= default(IOptExpr);
			{
				int n = Positive.Count - 1;
				for (int i = 0; i <= n; ++i)
					Positive[i]= Positive[i].Openup() as OptNExprBase;
			}
			{
				int n = Negative.Count - 1;
				for (int i = 0; i <= n; ++i)
					Negative[i]= Negative[i].Openup() as OptNExprBase;
			}
			if (Positive.Concat(Negative).Any(a => a is IOptPlusExpr))
			{
				var r= new OptNNPlusExpr();
				foreach (OptNExprBase a in Positive)
				{
					var sum = a as OptNNPlusExpr;
					if (sum != null)
						{
							r.Positive.AddRange(sum.Positive);
							r.Negative.AddRange(sum.Negative);
						}
					else 
						r.Positive.Add(a);
				}
				foreach (OptNExprBase a in Negative)
				{
					var sum = a as OptNNPlusExpr;
					if (sum != null)
						{
							r.Negative.AddRange(sum.Positive);
							r.Positive.AddRange(sum.Negative);
						}
					else 
						r.Negative.Add(a);
				}
				result= r;
			}
			else 
				result= this;
			return result;
		}
		/// <summary>
		/// Reads the children's res directly, so their calculations must already have run.
		/// </summary>
		public void Calc()
		{
			res= 0;
			{
				int n = Positive.Count - 1;
				for (int i = 0; i <= n; ++i)
					res+= Positive[i].res;
			}
			{
				int n = Negative.Count - 1;
				for (int i = 0; i <= n; ++i)
					res-= Negative[i].res;
			}
		}
		/// <summary>
		/// The multicast delegate runs the Positive children, then the Negative children, then this
		/// Calc. One invocation therefore computes the whole subtree in dependency order.
		/// </summary>
		public override Action GetCalc()
		{
			var result= default(Action);
			foreach (OptNExprBase a in Positive.Concat(Negative))
				result+= a.GetCalc();
			result+= Calc;
			return result;
		}
		public override string ToString()
		{
			return string.Format("( [{0}]-[{1}] )", PABCImpl.JoinIntoString(Positive, "+"), PABCImpl.JoinIntoString(Negative, "+"));
		}
	}
	/// <summary>
	/// String concatenation: there is only a positive side, and part order is the output order.
	/// </summary>
	public class OptSSPlusExpr: OptSExprBase, IOptPlusExpr
	{
		public List<OptSExprBase> Positive = default(List<OptSExprBase>);
		public void InitParts() {Positive= new List<OptSExprBase>();}
		public OptSSPlusExpr() {InitParts();}
		/// <summary>
		/// All-literal parts become one literal. With two or more literals, each run of adjacent
		/// literals merges while order is kept: "a","b",x,"c" gives "ab", x, "c".
		/// </summary>
		public override IOptExpr Optimize()
		{
			var result= default(IOptExpr);
			 
			{
				int n = Positive.Count - 1;
				for (int i = 0; i <= n; ++i)
					Positive[i]= Positive[i].Optimize().Openup().Optimize() as OptSExprBase;
			}
			int literals = Positive.Count(a => a is IOptLiteralExpr);
			if (literals == Positive.Count)
			{
				var s = new StringBuilder();
				foreach (var part in Positive)
					PABCImpl.mn(ref s, part.res);
				result= new OptSLiteralExpr(s.ToString());
			}
			else 
				if (literals < 2)
				result= this;
			else 
			{
				var r= new OptSSPlusExpr();
				var s = new StringBuilder();
				 bool b = false;
				foreach (var a in Positive)
					if (a is IOptLiteralExpr)
					{
						b= true;
						PABCImpl.mn(ref s, (a as OptSLiteralExpr).res);
					}
					else 
						if (b)
					{
						b= false;
						// A run made only of empty strings adds no part at all.
						if (s.Length != 0)
							r.Positive.Add(new OptSLiteralExpr(s.ToString()));
						s.Clear();
						r.Positive.Add(a);
					}
					else 
						r.Positive.Add(a);
				// Flushes a literal run that reaches the end of the list.
				if (b)
				{
					if (s.Length != 0)
						r.Positive.Add(new OptSLiteralExpr(s.ToString()));
					s.Clear();
				}
				result= r;
			}
			return result;
		}
		public IEnumerable<OptExprBase> GetPositive()
		{
			return Positive.Cast<OptExprBase>();
		}
		public IEnumerable<OptExprBase> GetNegative()
		{
			return new OptExprBase[]{};
		}
		public override IOptExpr FixVarExprs(double[] sn, string[] ss, object[] so, List<string> nn, List<string> ns, List<string> no)
		{
			{
				int n = Positive.Count - 1;
				for (int i = 0; i <= n; ++i)
					Positive[i]= Positive[i].FixVarExprs(sn, ss, so, nn, ns, no) as OptSExprBase;
			}
			return this;
		}
		/// <summary>
		/// A child sum is spliced in only when all of its positive parts are strings; otherwise it
		/// stays as a single part.
		/// </summary>
		public override IOptExpr Openup()
		{
			var result= default(IOptExpr);
			{
				int n = Positive.Count - 1;
				for (int i = 0; i <= n; ++i)
					Positive[i]= Positive[i].Openup() as OptSExprBase;
			}
			if (Positive.Any(a => a is IOptPlusExpr))
			{
				var r= new OptSSPlusExpr();
				foreach (OptSExprBase a in Positive)
				{
					var sum = a as IOptPlusExpr;
					if (sum != null)
					{
						if (sum.GetPositive().All(x => x is OptSExprBase))
						{
							r.Positive.AddRange(sum.GetPositive().Select(x => x as OptSExprBase));
							continue;
						}
					}
					r.Positive.Add(a);
				}
				result= r;
			}
			else 
				result= this;
			return result;
		}
		/// <summary>
		/// Rebuilds from "" on every call and concatenates the children's current res values in
		/// order.
		/// </summary>
		internal void Calc()
		{
			res= "";
			{
				int n = Positive.Count - 1;
				for (int i = 0; i <= n; ++i)
					res+= Positive[i].res;
			}
		}
		/// <summary>
		/// Children are evaluated before this Calc, in list order, as in the numeric sum.
		/// </summary>
		public override Action GetCalc()
		{
			var result= default(Action);
			foreach (OptSExprBase a in Positive)
				result+= a.GetCalc();
			result+= Calc;
			return result;
		}
		public override string ToString()
		{
			return string.Format("( [{0}]] )", PABCImpl.JoinIntoString(Positive, "+"));
		}
	}
}
