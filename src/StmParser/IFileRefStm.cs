using System.Collections.Generic;
using ExprParser;

namespace StmParser
{
    /// <summary>
    /// A statement that names files to load with its own.
    /// </summary>
    public interface IFileRefStm
    {
        IEnumerable<OptExprBase> GetRefs();
    }

    /// <summary>
    /// An operation that jumps to another block; the loader cuts the block after it.
    /// </summary>
    public interface ICallOper
    {
    }

    public enum ComparisonKind
    {
        equ,
        less,
        more,
        less_equ,
        more_equ
    }
}
