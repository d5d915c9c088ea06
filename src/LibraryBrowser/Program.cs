using System;
using System.IO;

namespace LibraryBrowser
{
    public static class Program
    {
        /// <summary>
        /// The console window's height and width.
        /// </summary>
        public static int WH = Console.WindowHeight;
        public static int WW = Console.WindowWidth;

        /// <summary>
        /// Browses lib/ in the working folder: a chosen Lib is entered, a chosen ScriptFile is
        /// started, and null (-1 on the top library) keeps the current one.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // A full path, since Mono's MONO_IOMAP maps the scan's backslashes only in full paths.
            var lib = new Lib(Path.GetFullPath("lib"));
            while (true)
            {
                object res = lib.AskUser();
                if (res is Lib sub)
                    lib = sub;
                else if (res is ScriptFile script)
                    script.Start();
            }
        }
    }
}
