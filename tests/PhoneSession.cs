/*
 * Starts the phone program as a child dotnet process with its own data directory and drives it by
 * writing commands to its standard input. Its printed lines arrive on a background thread through
 * Read. Read keeps the whole log and assembles each screen from a "=== " header up to "=== end
 * ===", publishing the screen only when it is complete. WaitFor and WaitUntil poll that screen, or
 * the log, every 100 ms until a predicate holds or the test fails. Number finds an element's
 * bracketed number on the screen, and Tap and Type send it in their commands.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace EvdaRen.Tests
{
    /// <summary>
    /// One start of the app on the phone stand-in (stubs/Android/Phone), driven as its user does:
    /// typed commands on its input, the printed screen read back.
    /// </summary>
    internal sealed class PhoneSession : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// Holds every printed line. It is also the lock that guards building and screen, because
        /// Read writes them on the output thread while the test reads them on its own.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();
        private readonly StringBuilder building = new StringBuilder();
        /// <summary>
        /// Stays empty until the first complete screen arrives, so any wait on Screen sees nothing
        /// before then.
        /// </summary>
        private string screen = "";

        public string DataDir { get; }

        /// <param name="environment">Extra settings of the phone (stubs/Android/README.md), e.g.
        /// EVDAREN_PHONE_VERSION_NAME.</param>
        public PhoneSession(string dataDir = null, System.Collections.Generic.IDictionary<string, string> environment = null)
        {
            // Passing an existing directory lets a new session start on the data a previous one
            // stored; without it, a new temporary directory gives a fresh phone.
            DataDir = dataDir ?? Directory.CreateTempSubdirectory("evdaren-phone").FullName;
            // The name of the folder above the test output is used to pick the matching folder of
            // the phone's build.
            var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            var phone = Path.Combine(Repository.Root, "stubs", "Android", "Phone", "bin", configuration, "net10.0", "Phone.dll");
            var start = new ProcessStartInfo("dotnet", $"\"{phone}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8
            };
            start.Environment["EVDAREN_PHONE_DIR"] = DataDir;
            // Extra settings are applied after the data directory variable, so a setting with the
            // same key replaces it.
            foreach (var setting in environment ?? new System.Collections.Generic.Dictionary<string, string>())
                start.Environment[setting.Key] = setting.Value;
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => Read(e.Data);
            process.BeginOutputReadLine();
        }

        private void Read(string line)
        {
            // OutputDataReceived delivers null when the stream ends, and that null is ignored.
            if (line == null) return;
            lock (output)
            {
                output.AppendLine(line);
                // A header line starts a new screen. The end marker is excluded because it also
                // begins with "=== ".
                if (line.StartsWith("=== ") && line != "=== end ===") building.Clear();
                building.AppendLine(line);
                // The screen is replaced only at the end marker, so readers never see a
                // half-printed screen.
                if (line == "=== end ===") screen = building.ToString();
            }
        }

        public string Screen { get { lock (output) return screen; } }

        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>
        /// Reading this property blocks for up to 10 seconds and is true once the process has
        /// exited.
        /// </summary>
        public bool HasExited => process.WaitForExit(10000);

        /// <summary>
        /// Waits until the screen (or, with inOutput, anything printed) shows all the texts.
        /// </summary>
        public string WaitFor(params string[] texts) => WaitUntil(s => texts.All(s.Contains), string.Join(", ", texts));

        public string WaitUntil(Func<string, bool> shown, string what, bool inOutput = false, int seconds = 40)
        {
            for (var timer = Stopwatch.StartNew(); timer.Elapsed < TimeSpan.FromSeconds(seconds); Thread.Sleep(100))
            {
                var text = inOutput ? Output : Screen;
                if (shown(text)) return text;
            }
            // On timeout, the failure message shows the last screen and the last 15 log lines.
            // Lines that are indented or that start with "[", "=", "Label" or "Image" are left out
            // of that list.
            var events = Output.Split('\n').Where(l => !l.StartsWith(" ") && !l.StartsWith("[") && !l.StartsWith("=") && !l.StartsWith("Label") && !l.StartsWith("Image"));
            Assert.Fail($"Not shown: {what}\n{Screen}\n{string.Join("\n", events.TakeLast(15))}");
            // Assert.Fail throws, so this return only satisfies the method's return type.
            return null;
        }

        public void Send(string command)
        {
            process.StandardInput.WriteLine(command);
            // Flushing makes the phone receive the command at once.
            process.StandardInput.Flush();
        }

        /// <summary>
        /// The number of the first element whose line holds the text, after the skipped ones.
        /// </summary>
        public int Number(string text, int skip = 0)
        {
            // Waits until at least skip + 1 matching lines exist, then parses the digits in the
            // first bracket of the chosen line. With skip 1, the second matching line holding [4]
            // gives 4.
            var line = WaitUntil(s => Lines(s, text).Count() > skip, text);
            return int.Parse(Regex.Match(Lines(line, text).ElementAt(skip), @"\[(\d+)\]").Groups[1].Value);
        }

        private static System.Collections.Generic.IEnumerable<string> Lines(string screen, string text) =>
            screen.Split('\n').Where(l => l.Contains(text) && Regex.IsMatch(l, @"\[\d+\]"));

        public void Tap(string text, int skip = 0) => Send($"tap {Number(text, skip)}");

        public void Type(string text, string value) => Send($"type {Number(text)} {value}");

        public void Dispose()
        {
            if (!process.HasExited)
            {
                // The input pipe can already be closed while the process is ending, so a failed
                // write is ignored.
                try { Send("quit"); } catch (IOException) { }
                // If the process has not quit within 5 seconds, it is killed together with its
                // child processes.
                if (!process.WaitForExit(5000)) process.Kill(true);
            }
            process.Dispose();
        }
    }
}
