// Stand-in for PascalABC.NET's runtime library (its implementation helpers): only the members
// the program calls.
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace PABCSystem_implementation______
{
    public static class PABCSystem_implementation______
    {
        public static bool IsDigit(char c) => char.IsDigit(c);

        public static bool IsLetter(char c) => char.IsLetter(c);

        public static string JoinIntoString(IEnumerable seq, string delim) => string.Join(delim, seq.Cast<object>());

        public static U[] ConvertAll<T, U>(T[] arr, Func<T, U> f) => arr.Select(f).ToArray();

        public static void mn(ref StringBuilder sb, string s) => sb.Append(s);

        /// <summary>Removes every occurrence of each of the given strings.</summary>
        public static string Remove(string s, string[] parts)
        {
            foreach (var p in parts)
                s = s.Replace(p, "");
            return s;
        }

        public static void Deconstruct<T>(T obj, ref T value) => value = obj;
    }
}
