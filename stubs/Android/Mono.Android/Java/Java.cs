// Stand-in for the Java bindings of Mono.Android (Java.Lang.Object, Java.IO.File, Java.Util.Locale):
// only the members the EvdaRen.Droid head calls, backed by .NET and the phone stand-in.
using System;

namespace Java.Lang
{
    /// <summary>Base of the bound Java classes (what GetSystemService returns).</summary>
    public class Object
    {
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    /// <summary>java.io.File: a path on the phone's storage.</summary>
    public class File : Java.Lang.Object
    {
        private readonly string _path;

        public File(string path)
        {
            _path = path ?? throw new ArgumentNullException(nameof(path));
        }

        public string AbsolutePath => System.IO.Path.GetFullPath(_path);

        public string Path => _path;

        public bool Exists() => System.IO.File.Exists(_path) || System.IO.Directory.Exists(_path);

        public override string ToString() => _path;
    }
}

namespace Java.Util
{
    /// <summary>java.util.Locale: the phone's locale (Default) as language, country and tag.</summary>
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language, string country = "")
        {
            Language = (language ?? "").ToLowerInvariant();
            Country = (country ?? "").ToUpperInvariant();
        }

        /// <summary>The phone's locale, set from its settings (EVDAREN_PHONE_LOCALE, e.g. "fr_FR").</summary>
        public static Locale Default { get; set; } = Parse(Android.StandIn.PhoneSettings.Locale);

        public string Language { get; }

        public string Country { get; }

        /// <summary>BCP 47 tag, e.g. "fr-FR".</summary>
        public string ToLanguageTag() => Country.Length == 0 ? Language : Language + "-" + Country;

        /// <summary>Java's form, e.g. "fr_FR".</summary>
        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;

        internal static Locale Parse(string text)
        {
            text = (text ?? "").Trim();
            int dot = text.IndexOfAny(new[] { '.', '@' });
            if (dot >= 0) text = text.Substring(0, dot);
            if (text.Length == 0 || text == "C" || text == "POSIX") return new Locale("en", "US");
            var parts = text.Split('_', '-');
            return new Locale(parts[0], parts.Length > 1 ? parts[1] : "");
        }
    }
}
