/*
 * Builds operation statements from the split parts of a line and gives each one its run-time
 * action. par[0] picks the kind. call and callif resolve their target block when run and set
 * ec.curr and jcc to jump there. susp suspends the interpreter's thread, and output sends text to
 * the script's otp handler. return has no action; ScriptLoader uses it to end a block.
 */
using System;
using ExprParser;
using StmParser_implementation______;
using PABCSystem;


namespace StmParser
{
    // Operation stm
    public abstract class OperStmBase : StmBase
    {
        public void InitializeOper()
        {
        }
        
        public OperStmBase() => InitializeOper();
        
        public static OperStmBase FromString(StmBlock sb, string[] par)
        {
            if (par[0] == "call")
                return new OperCall(sb,par);
            if (par[0] == "callif")
                return new OperCallIf(sb,par);
            if (par[0] == "susp")
                return new OperSusp();
            if (par[0] == "return")
                return new OperReturn();
            if (par[0] == "halt")
                return new OperHalt();
            if (par[0] == "output")
                return new OperOutput(sb,par);
            // Any keyword besides the six above is rejected while the script is loaded.
            throw new UndefinedOperNameException(sb, par[0]);
        }
    }
    
    // Stm block ref
    public abstract class StmBlockRef
    {
        internal abstract StmBlock GetBlock(ExecutingContext ec);
        
        public void InitializeBlockRef()
        {
        }
        
        public StmBlockRef() => InitializeBlockRef();
    }
    
    // Dynamic stm block ref
    public class DynamicStmBlockRef : StmBlockRef
    {
        internal ExprParser.OptExprWrapper TargetExpr;
        
        public void InitializeDynamicRef()
        {
        }
        
        public DynamicStmBlockRef() => InitializeDynamicRef();
        
        /// <summary>
        /// Evaluates TargetExpr to a path key. "#loop" in file c:\s\a.sac becomes
        /// "c:\s\a.sac#loop", the same key ScriptLoader gives that label. A name without '#' is
        /// combined with the current file's folder. An empty result returns null, and a key not in
        /// sbs throws.
        /// </summary>
        internal override StmBlock GetBlock (ExecutingContext ec)
        {
            StmBlock next_block;
            string path = StmBase.ObjToStr(TargetExpr.Calc(ec.nvs, ec.svs));
            if (path != "")
            {
                if (path.StartsWith("#"))
                    path = ec.curr.fname + path;
                else
                    path = Script.CombinePaths(System.IO.Path.GetDirectoryName(ec.curr.fname), path);
                
                if (!ec.scr.sbs.TryGetValue(path, out next_block))
                    throw new LabelNotFoundException(ec.scr,path);
                
                return next_block;
            }
            return null;
        }
    }
    
    // Generic call plase
    public class OperCall : OperStmBase, ICallOper
    {
        public StmBlockRef CallingBlock;
        
        public void InitializeCall()
        {
        }

        public OperCall (StmBlock sb, string[] par)
        {
            InitializeCall();
            // The target expression is par[1], so fewer than two parts cannot form a call.
            if (par.Length < 2)
                throw new InsufficientOperParamCount(scr, 2, par);
            
            CallingBlock = new DynamicStmBlockRef { TargetExpr = OptExprWrapper.FromExpr(Expr.FromString(par[1]), sb.nvn, sb.svn) };
        }
        
        protected internal OperCall() => InitializeCall();
        
        protected internal void RunCall(ExecutingContext ec)
        {
            // bl.next is pushed onto ec before ec.curr changes. ScriptLoader ends a block after
            // every call statement and links its next to a fresh block.
            ec.Push(bl.next);
            ec.curr = CallingBlock.GetBlock(ec);
            ec.jcc = true;
        }
        
        public override Action<ExecutingContext> GetCalc()
        {
            return new Action<ExecutingContext>(RunCall);
        }
    }

    // Comparing call plase
    public class OperCallIf : OperStmBase, ICallOper
    {
        // Call blocks
        public StmBlockRef CallingBlock1, CallingBlock2;
        
        // Exprs
        public OptExprWrapper LeftExpr, RightExpr;
        
        // Comparision mode
        public ComparisonKind compr;
        
        /// <summary>
        /// Aliases for the ComparisonKind members.
        /// </summary>
        public const ComparisonKind Equal = ComparisonKind.equ;
        public const ComparisonKind less = ComparisonKind.less;
        public const ComparisonKind more = ComparisonKind.more;
        public const ComparisonKind less_equ = ComparisonKind.less_equ;
        public const ComparisonKind more_equ = ComparisonKind.more_equ;
        
        public void InitializeCallIf()
        {
        }
        
        /// <summary>
        /// The layout is keyword, the compared operands par[1] and par[3] with the sign par[2]
        /// (= &lt; &gt; &lt;= &gt;=), then the true target (par[4]) and the false target (par[5]).
        /// At least 6 parts are required.
        /// </summary>
        public OperCallIf (StmBlock sb, string[] par)
        {
            InitializeCallIf();
            if (par.Length < 6)
                throw new InsufficientOperParamCount(scr, 6, par);
            
            CallingBlock1 = new DynamicStmBlockRef { TargetExpr = OptExprWrapper.FromExpr(ExprParser.Expr.FromString(par[4]), sb.nvn, sb.svn) };
            CallingBlock2 = new DynamicStmBlockRef { TargetExpr = OptExprWrapper.FromExpr(ExprParser.Expr.FromString(par[5]), sb.nvn, sb.svn) };
            LeftExpr = OptExprWrapper.FromExpr(ExprParser.Expr.FromString(par[1]), sb.nvn, sb.svn);
            RightExpr = OptExprWrapper.FromExpr(ExprParser.Expr.FromString(par[3]), sb.nvn, sb.svn);
            // The signs stand in ComparisonKind's order; an unknown sign matches no kind.
            compr = (ComparisonKind)Array.IndexOf(new[] { "=", "<", ">", "<=", ">=" }, par[2]);

        }
        
        protected internal OperCallIf() => InitializeCallIf();
        
        /// <summary>
        /// The comparison is numeric only when both values are double; otherwise both go through
        /// ObjToStr and are compared ordinally. So 10.0 &lt; 9.0 is false, yet "10" &lt; "9" is
        /// true. An unmatched compr leaves res false.
        /// </summary>
        internal bool comp_obj (object o1, object o2)
        {
            bool res=false;
            switch (compr)
            {
                case ComparisonKind.equ: if (o1 is double && o2 is double)
                        res = ((double)o1 == (double)o2);
                    else
                        res = ObjToStr(o1) == ObjToStr(o2);
                    break;
                
                case ComparisonKind.less: if (o1 is double && o2 is double)
                        res = ((double)o1 < (double)o2);
                    else
                        res = string.CompareOrdinal(ObjToStr(o1), ObjToStr(o2)) < 0;
                    break;
                
                case ComparisonKind.more: if (o1 is double && o2 is double)
                        res = ((double)o1 > (double)o2);
                    else
                        res = string.CompareOrdinal(ObjToStr(o1), ObjToStr(o2)) > 0;
                    break;
                
                // Written as "not less", so a NaN operand counts as >= anything; the <= case below
                // does the same.
                case ComparisonKind.more_equ: if (o1 is double && o2 is double)
                        res = !((double)o1 < (double)o2);
                    else
                        res = string.CompareOrdinal(ObjToStr(o1), ObjToStr(o2)) >= 0;
                    break;
                
                case ComparisonKind.less_equ: if (o1 is double && o2 is double)
                        res = !((double)o1 > (double)o2);
                    else
                        res = string.CompareOrdinal(ObjToStr(o1), ObjToStr(o2)) <= 0;
                    break;
            }
            return res;
        }
        
        protected internal void RunCallIf(ExecutingContext ec)
        {
            // Both operands are evaluated each time, but only the chosen target's expression is
            // evaluated: CallingBlock1 (par[4]) when true, CallingBlock2 (par[5]) when false.
            ec.Push(bl.next);
            var left = LeftExpr.Calc(ec.nvs, ec.svs);
            var right = RightExpr.Calc(ec.nvs, ec.svs);
            ec.curr = comp_obj(left,right) ? CallingBlock1.GetBlock(ec) : CallingBlock2.GetBlock(ec);
            ec.jcc = true;
        }
        
        public override Action<ExecutingContext> GetCalc()
        {
            return new Action<ExecutingContext>(RunCallIf);
        }
    }
    
    // Suspend interprt for debug
    public class OperSusp : OperStmBase
    {
        public void InitializeSusp()
        {
        }
        
        public OperSusp() => InitializeSusp();
        
        public override Action<ExecutingContext> GetCalc()
        {
            // Raises susp_called before suspending, so the form shows "Susp". MonitorPause then
            // sees the suspended thread and resumes it on the next press of the pause key.
            return ec => {
                if (ec.scr.susp_called != null)
                    ec.scr.susp_called();
                System.Threading.Thread.CurrentThread.Suspend();
            };
        }
    }

    // Return struct
    public class OperReturn : OperStmBase
    {
        public void InitializeReturn()
        {
        }
        
        public OperReturn() => InitializeReturn();
        
        public override Action<ExecutingContext> GetCalc()
        {
            // No action; ScriptLoader sets at_end after a return, so later lines up to the next
            // label are not loaded.
            return null;
        }
    }
    
    // Halt
    public class OperHalt : OperStmBase
    {
        public void InitializeHalt()
        {
        }
        
        public OperHalt() => InitializeHalt();
        
        public override Action<ExecutingContext> GetCalc()
        {
            return ec => PABCSystem.PABCSystem.Halt();
        }
    }
    
    // Print
    public class OperOutput : OperStmBase
    {
        public OptExprWrapper OutputExpr;
        
        public void InitializeOutput()
        {
        }

        public OperOutput (StmBlock sb, string[] par)
        {
            InitializeOutput();
            // The printed expression is par[1], so at least two parts are needed.
            if (par.Length < 2)
                throw new InsufficientOperParamCount(scr, 2, par);

            OutputExpr = OptExprWrapper.FromExpr(Expr.FromString(par[1]),sb.nvn,sb.svn);
        }
        
        protected internal OperOutput() => InitializeOutput();
        
        protected internal void RunOutput(ExecutingContext ec)
        {
            // Nothing is printed unless otp has a handler; ScriptRunner attaches LogMessage.
            if (scr.otp != null)
                scr.otp(ObjToStr(OutputExpr.Calc(ec.nvs, ec.svs)));
        }
        
        public override Action<ExecutingContext> GetCalc()
        {
            return new Action<ExecutingContext>(RunOutput);
        }
    }
}
