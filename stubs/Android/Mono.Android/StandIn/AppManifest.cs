// Part of the phone stand-in (no Android here): what the phone reads from the installed app's
// AndroidManifest.xml (package, version, permissions, label), and its PackageManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;

namespace Android.StandIn
{
    public sealed class AppManifest
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public string Package { get; private set; } = "";

        public string VersionName { get; private set; } = "";

        public long VersionCode { get; private set; }

        public string Label { get; private set; } = "";

        public IReadOnlyList<string> Permissions { get; private set; } = new string[0];

        public static AppManifest Load(string path)
        {
            var doc = XDocument.Load(path);
            var root = doc.Root ?? throw new InvalidDataException(path + " has no <manifest>");
            long.TryParse((string)root.Attribute(AndroidNs + "versionCode"), out var code);
            return new AppManifest
            {
                Package = (string)root.Attribute("package") ?? "",
                VersionName = (string)root.Attribute(AndroidNs + "versionName") ?? "",
                VersionCode = code,
                Label = (string)root.Element("application")?.Attribute(AndroidNs + "label") ?? "",
                Permissions = root.Elements("uses-permission").Select(p => (string)p.Attribute(AndroidNs + "name")).Where(n => n != null).ToList(),
            };
        }

        /// <summary>The manifest that ships beside the head assembly (copied to its output folder).</summary>
        public static AppManifest Find(System.Reflection.Assembly head)
        {
            var dir = Path.GetDirectoryName(head.Location) ?? ".";
            foreach (var candidate in new[] { Path.Combine(dir, "AndroidManifest.xml"), Path.Combine(dir, "Properties", "AndroidManifest.xml") })
                if (File.Exists(candidate)) return Load(candidate);
            throw new FileNotFoundException("AndroidManifest.xml not found beside " + head.Location);
        }

        public bool Declares(string permission) => Permissions.Contains(permission);
    }

    internal sealed class PhonePackageManager : PackageManager
    {
        private readonly AppManifest _manifest;

        public PhonePackageManager(AppManifest manifest)
        {
            _manifest = manifest;
        }

        public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != _manifest.Package) throw new NameNotFoundException(packageName);
            return new PackageInfo
            {
                PackageName = _manifest.Package,
                VersionName = PhoneSettings.VersionName ?? _manifest.VersionName,
                LongVersionCode = _manifest.VersionCode,
            };
        }
    }

    /// <summary>The phone's settings, from the environment.</summary>
    public static class PhoneSettings
    {
        /// <summary>The phone's storage: EVDAREN_PHONE_DIR, else ~/.evdaren-phone.</summary>
        public static string DataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("EVDAREN_PHONE_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".evdaren-phone");
                return Path.GetFullPath(dir);
            }
        }

        /// <summary>The phone's language setting: EVDAREN_PHONE_LOCALE (e.g. "fr_FR", "en_US"), else fr_FR.</summary>
        public static string Locale
        {
            get
            {
                var locale = Environment.GetEnvironmentVariable("EVDAREN_PHONE_LOCALE");
                return string.IsNullOrEmpty(locale) ? "fr_FR" : locale;
            }
        }

        /// <summary>An older build installed on the phone: EVDAREN_PHONE_VERSION_NAME (e.g. "0.9") is the
        /// versionName the package manager reports instead of the manifest's; unset, the manifest's.</summary>
        public static string VersionName
        {
            get
            {
                var version = Environment.GetEnvironmentVariable("EVDAREN_PHONE_VERSION_NAME");
                return string.IsNullOrEmpty(version) ? null : version;
            }
        }
    }
}
