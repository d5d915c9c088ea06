using System.Collections.Generic;

namespace StmParser
{
    /// <summary>
    /// The state of a running script: the current block, the variables and the call stack.
    /// </summary>
    public class ExecutingContext
    {
        public Script scr;
        public StmBlock curr;
        public Dictionary<string, double> nvs = new Dictionary<string, double>();
        public Dictionary<string, string> svs = new Dictionary<string, string>();

        /// <summary>
        /// Set when a statement replaced curr, so the runner does not also advance to the next block.
        /// </summary>
        public bool jcc;

        /// <summary>
        /// The blocks to return to.
        /// </summary>
        public Stack<StmBlock> calls = new Stack<StmBlock>();

        public ExecutingContext(Script scr)
        {
            this.scr = scr;
        }

        public void Push(StmBlock sb)
        {
            calls.Push(sb);
        }

        /// <summary>
        /// A number or a text is stored under name; null drops the name.
        /// </summary>
        public void SetVar(string name, object value)
        {
            nvs.Remove(name);
            svs.Remove(name);
            if (value is double d)
                nvs[name] = d;
            else if (value is string s)
                svs[name] = s;
        }
    }
}
