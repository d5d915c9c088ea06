using System.Collections.Generic;
using ParserImpl = ExprParser_implementation______.ExprParser_implementation______;

namespace StmParser_implementation______
{
    public static class StmParser_implementation______
    {
        /// <summary>
        /// Splits text at ch where it stands outside "..." and (...), into count parts at most
        /// (-1: no limit); the last part keeps the rest of the text.
        /// </summary>
        public static string[] SmartSplit(string text, char ch, int count)
        {
            var res = new List<string>();
            int start = 1;
            while (count < 0 || res.Count < count - 1)
            {
                int i = ParserImpl.FindNext(text, start, ch);
                if (i > text.Length)
                    break;
                res.Add(text.Substring(start - 1, i - start));
                start = i + 1;
            }
            res.Add(text.Substring(start - 1));
            return res.ToArray();
        }
    }
}
