// Stand-in for an Android phone (none here): installs nothing, just starts the EvdaRen.Droid head's
// launcher activity on the Mono.Android stand-in's phone. The screen goes to standard output, the
// user's commands come from standard input, one a line (help lists them). The phone keeps its
// storage in EVDAREN_PHONE_DIR (default ~/.evdaren-phone). Exit code 0 when the activity finishes,
// 1 when the app crashes.
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Android.StandIn.PhoneProgram
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var utf8 = new UTF8Encoding(false);
            Console.OutputEncoding = utf8;
            Console.InputEncoding = utf8;
            var head = Assembly.Load("EvdaRen.Droid");
            var input = new StreamReader(Console.OpenStandardInput(), utf8);
            var output = new StreamWriter(Console.OpenStandardOutput(), utf8) { AutoFlush = false };
            return Phone.Run(head, input, output);
        }
    }
}
