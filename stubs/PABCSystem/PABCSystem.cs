// Stand-in for PascalABC.NET's runtime library (namespace PABCSystem): only the members the
// program calls, each doing its work through the .NET base library.
using System;
using System.Collections.Generic;
using System.Text;

namespace PABCSystem
{
    public static class PABCSystem
    {
        /// <summary>Ends the program at once.</summary>
        public static void Halt() => Environment.Exit(0);

        public static void Write(object obj) => Console.Write(obj);

        public static void Writeln(object obj) => Console.WriteLine(obj);

        public static string Readln() => Console.ReadLine();

        public static string ReadlnString(string prompt)
        {
            Console.Write(prompt);
            return Console.ReadLine();
        }

        public static bool TryStrToInt(string s, ref int value) => int.TryParse(s, out value);

        public static void Sleep(int ms) => System.Threading.Thread.Sleep(ms);

        public static double Power(double x, double y) => Math.Pow(x, y);

        /// <summary>An "is T" test that assigns obj to value when it passes.</summary>
        public static bool __TypeCheckAndAssignForIsMatch<T>(object obj, ref T value)
        {
            if (!(obj is T t))
                return false;
            value = t;
            return true;
        }
    }

    public static class PABCExtensions
    {
        public static string JoinIntoString<T>(this IEnumerable<T> seq, string delim) => string.Join(delim, seq);

        public static StringBuilder AppendCustomized(this StringBuilder sb, string s) => sb.Append(s);
    }
}
