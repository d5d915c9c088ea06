/*
 * Defines the errors raised while a script is loaded or resolved. Each derives directly from
 * Exception rather than from ExprCompilingException, so catching the expression base misses them.
 * Every constructor takes a block or script, but only its text goes into the message.
 */
using System;

namespace StmParser
{
    public class UndefinedDirectiveNameException : Exception
    {
        public UndefinedDirectiveNameException(StmBlock sb, string text)
            : base(string.Format("Undefined directive \"{0}\"", text))
        {
        }
    }

    public class UndefinedOperNameException : Exception
    {
        public UndefinedOperNameException(StmBlock sb, string name)
            : base(string.Format("Undefined operation \"{0}\"", name))
        {
        }
    }

    public class LabelNotFoundException : Exception
    {
        public LabelNotFoundException(Script scr, string label)
            : base(string.Format("Label \"{0}\" not found", label))
        {
        }
    }

    public class InsufficientOperParamCount : Exception
    {
        /// <summary>
        /// par is joined with spaces; for par ["a"] and expected 2, the message reads "a" needs 2
        /// parts, but has 1.
        /// </summary>
        public InsufficientOperParamCount(Script scr, int expected, string[] par)
            : base(string.Format("\"{0}\" needs {1} parts, but has {2}", string.Join(" ", par), expected, par.Length))
        {
        }
    }

    public class InvalidLabelCharactersException : Exception
    {
        /// <summary>
        /// ch is the offending character within label.
        /// </summary>
        public InvalidLabelCharactersException(StmBlock sb, string label, char ch)
            : base(string.Format("Label \"{0}\" may not hold '{1}'", label, ch))
        {
        }
    }

    public class RefFileNotFound : Exception
    {
        public RefFileNotFound(StmBlock sb, string fname)
            : base(string.Format("Referenced file \"{0}\" not found", fname))
        {
        }
    }
}
