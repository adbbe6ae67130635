// Part of the phone stand-in (no Android here): what Xamarin.Forms' Android platform gives Forms at
// Forms.Init: IPlatformServices (main thread, timers, sizes, streams...), DeviceInfo, a Ticker for
// animations, the system styles, and the store behind Application.Properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.StandIn
{
    /// <summary>
    /// Supplies Forms with its platform services, an animation ticker, screen metrics, system text
    /// styles and the store behind Application.Properties, all tied to the Phone that owns the main
    /// looper. Main-thread work, timer callbacks and animation ticks are posted to that looper, so
    /// they run on the thread IsInvokeRequired checks against. Named sizes and screen metrics are
    /// fixed values, and native sizes are estimates rather than read from a device.
    /// Application.Properties round-trip through a JSON file that stores each value's type beside
    /// it.
    /// </summary>
    internal sealed class PhonePlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly Phone _phone;
        private readonly HashSet<Timer> _timers = new HashSet<Timer>();

        public PhonePlatformServices(Phone phone)
        {
            _phone = phone;
        }

        public bool IsInvokeRequired => !_phone.MainLooper.IsCurrentThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, whereas Forms' Android platform reports Dark when the
        /// system's night mode is on.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _phone.MainLooper.Post(action);

        public Ticker CreateTicker() => new PhoneTicker(_phone.MainLooper);

        public Assembly[] GetAssemblies() => _phone.AppAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? ""));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>The sizes (in dp) of Android's text appearances.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here, whereas Forms' Android platform looks the name up
        /// among Android's system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    _phone.Log("Could not retrieve " + uri + ", status code " + (int)response.StatusCode);
                    return null;
                }
                var copy = new MemoryStream();
                await response.Content.CopyToAsync(copy).ConfigureAwait(false);
                copy.Position = 0;
                return copy;
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            new PhoneIsolatedStorage(Path.Combine(_phone.AppDataDirectory, "files", ".config", ".isolated-storage"));

        public void OpenUriAction(Uri uri)
        {
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
            intent.SetDataAndType(Android.Net.Uri.Parse(uri.ToString()), null);
            intent.AddFlags(Android.Content.ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

        /// <summary>Runs the callback on the main thread after each interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            long ms = Math.Max(0, (long)interval.TotalMilliseconds);
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (_timers) _timers.Remove(timer);
                timer.Dispose();
                _phone.MainLooper.Post(() =>
                {
                    if (callback()) StartTimer(interval, callback);
                });
            });
            lock (_timers) _timers.Add(timer);
            timer.Change(ms, Timeout.Infinite);
        }

        public void QuitApplication() => _phone.Activity?.Finish();

        /// <summary>What a native view would measure, in dp: text by its length, controls at Android's usual sizes.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Estimates the size instead of measuring a native view as Forms' Android renderers
            // do. For example, "Hello" at FontSize 14 is 5 × 14 × 0.55 = 38.5, so 39 wide and
            // ceil(14 × 1.35) = 19 high. As a Button that becomes max(88, 71) by max(48, 35), that
            // is 88 × 48, with a minimum of 40 × 20.
            Size size;
            switch (view)
            {
                case Label label:
                    size = TextSize(label.FormattedText?.ToString() ?? label.Text, label.FontSize, widthConstraint);
                    break;
                case Button button:
                    size = TextSize(button.Text, button.FontSize, widthConstraint);
                    size = new Size(Math.Max(88, size.Width + 32), Math.Max(48, size.Height + 16));
                    break;
                case Entry _:
                case Editor _:
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                case SearchBar _:
                    size = new Size(Fit(200, widthConstraint), 48);
                    break;
                case Switch _:
                    size = new Size(52, 32);
                    break;
                case ActivityIndicator _:
                    size = new Size(48, 48);
                    break;
                case ProgressBar _:
                    size = new Size(Fit(200, widthConstraint), 4);
                    break;
                default:
                    size = new Size(40, 40);
                    break;
            }
            return new SizeRequest(size, new Size(Math.Min(size.Width, 40), Math.Min(size.Height, 20)));
        }

        private static double Fit(double wanted, double constraint) =>
            double.IsInfinity(constraint) || constraint <= 0 ? wanted : Math.Min(wanted, constraint);

        private static Size TextSize(string text, double fontSize, double widthConstraint)
        {
            if (fontSize <= 0) fontSize = 14;
            double lineHeight = Math.Ceiling(fontSize * 1.35);
            double width = 0;
            int lines = 0;
            foreach (var line in (text ?? "").Split('\n'))
            {
                double w = line.Length * fontSize * 0.55;
                int wrapped = 1;
                if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && w > widthConstraint)
                {
                    wrapped = (int)Math.Ceiling(w / widthConstraint);
                    w = widthConstraint;
                }
                width = Math.Max(width, w);
                lines += wrapped;
            }
            return new Size(Math.Ceiling(width), lines * lineHeight);
        }
    }

    /// <summary>Drives Forms animations: about 60 signals a second, delivered on the main thread.</summary>
    internal sealed class PhoneTicker : Ticker
    {
        private readonly Looper _looper;
        private Timer _timer;

        public PhoneTicker(Looper looper)
        {
            _looper = looper;
        }

        protected override void EnableTimer()
        {
            _timer?.Dispose();
            _timer = new Timer(_ => _looper.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>A phone screen of 360 x 640 dp at 3 pixels a dp (1080 x 1920).</summary>
    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        private bool _landscape;

        /// <summary>
        /// The screen is a fixed 1080 × 1920 portrait that only SetLandscape turns, whereas the
        /// Android platform reads the device's display metrics.
        /// </summary>
        public override Size PixelScreenSize => _landscape ? new Size(1920, 1080) : new Size(1080, 1920);

        public override Size ScaledScreenSize => _landscape ? new Size(640, 360) : new Size(360, 640);

        public override double ScalingFactor => 3;

        internal void SetLandscape(bool landscape)
        {
            if (_landscape == landscape) return;
            _landscape = landscape;
            CurrentOrientation = landscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            OnPropertyChanged(nameof(PixelScreenSize));
            OnPropertyChanged(nameof(ScaledScreenSize));
        }
    }

    /// <summary>The system's text styles, under the keys Device.Styles names.</summary>
    public sealed class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = TextStyle(24);
            resources[Device.Styles.SubtitleStyleKey] = TextStyle(16);
            resources[Device.Styles.BodyStyleKey] = TextStyle(16);
            resources[Device.Styles.CaptionStyleKey] = TextStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = TextStyle(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = TextStyle(14);
            return resources;
        }

        private static Style TextStyle(double size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
            return style;
        }
    }

    /// <summary>
    /// Keeps Application.Properties in a JSON file in the app's data folder; each value keeps its type
    /// (string, bool, numbers, dates...), so a later start reads back what an earlier one saved.
    /// </summary>
    internal sealed class PropertiesStore : IDeserializer
    {
        private readonly object _lock = new object();

        public PropertiesStore(string file)
        {
            FilePath = file;
        }

        public string FilePath { get; }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            var result = new Dictionary<string, object>();
            lock (_lock)
            {
                if (!File.Exists(FilePath)) return Task.FromResult<IDictionary<string, object>>(result);
                try
                {
                    using (var doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                    {
                        foreach (var entry in doc.RootElement.EnumerateObject())
                        {
                            var value = Read(entry.Value.GetProperty("type").GetString(), entry.Value.GetProperty("value"));
                            result[entry.Name] = value;
                        }
                    }
                }
                catch (Exception e) when (e is JsonException || e is IOException || e is KeyNotFoundException || e is FormatException || e is InvalidOperationException)
                {
                    Phone.Current?.Log("Could not read " + FilePath + ": " + e.Message);
                    result.Clear();
                }
            }
            return Task.FromResult<IDictionary<string, object>>(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            if (properties == null) return Task.CompletedTask;
            var snapshot = Snapshot(properties);
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                var temp = FilePath + ".tmp";
                using (var stream = File.Create(temp))
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    writer.WriteStartObject();
                    foreach (var pair in snapshot)
                    {
                        if (!Write(writer, pair.Key, pair.Value))
                            Phone.Current?.Log("Application.Properties[\"" + pair.Key + "\"] not saved: " + pair.Value?.GetType() + " is not a storable type");
                    }
                    writer.WriteEndObject();
                }
                File.Move(temp, FilePath, true);
            }
            return Task.CompletedTask;
        }

        /// <summary>The app changes Properties from any thread, so copy it, retrying when it changed meanwhile.</summary>
        private static List<KeyValuePair<string, object>> Snapshot(IDictionary<string, object> properties)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return properties.ToList();
                }
                catch (InvalidOperationException) when (attempt < 20)
                {
                    Thread.Sleep(1);
                }
            }
        }

        private static bool Write(Utf8JsonWriter writer, string key, object value)
        {
            string type;
            Action write;
            switch (value)
            {
                case null: type = "null"; write = () => writer.WriteNull("value"); break;
                case string s: type = "string"; write = () => writer.WriteString("value", s); break;
                case bool b: type = "bool"; write = () => writer.WriteBoolean("value", b); break;
                case int i: type = "int"; write = () => writer.WriteNumber("value", i); break;
                case long l: type = "long"; write = () => writer.WriteNumber("value", l); break;
                case short sh: type = "short"; write = () => writer.WriteNumber("value", sh); break;
                case byte by: type = "byte"; write = () => writer.WriteNumber("value", by); break;
                case uint ui: type = "uint"; write = () => writer.WriteNumber("value", ui); break;
                case ulong ul: type = "ulong"; write = () => writer.WriteNumber("value", ul); break;
                case float f: type = "float"; write = () => writer.WriteNumber("value", f); break;
                case double d: type = "double"; write = () => writer.WriteNumber("value", d); break;
                case decimal m: type = "decimal"; write = () => writer.WriteNumber("value", m); break;
                case char c: type = "char"; write = () => writer.WriteString("value", c.ToString()); break;
                case DateTime dt: type = "DateTime"; write = () => writer.WriteString("value", dt.ToString("o")); break;
                case DateTimeOffset dto: type = "DateTimeOffset"; write = () => writer.WriteString("value", dto.ToString("o")); break;
                case TimeSpan ts: type = "TimeSpan"; write = () => writer.WriteString("value", ts.ToString("c")); break;
                case Guid g: type = "Guid"; write = () => writer.WriteString("value", g.ToString()); break;
                default: return false;
            }
            writer.WriteStartObject(key);
            writer.WriteString("type", type);
            write();
            writer.WriteEndObject();
            return true;
        }

        private static object Read(string type, JsonElement value)
        {
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            switch (type)
            {
                case "null": return null;
                case "string": return value.GetString();
                case "bool": return value.GetBoolean();
                case "int": return value.GetInt32();
                case "long": return value.GetInt64();
                case "short": return value.GetInt16();
                case "byte": return value.GetByte();
                case "uint": return value.GetUInt32();
                case "ulong": return value.GetUInt64();
                case "float": return value.GetSingle();
                case "double": return value.GetDouble();
                case "decimal": return value.GetDecimal();
                case "char": return value.GetString()[0];
                case "DateTime": return DateTime.Parse(value.GetString(), inv, System.Globalization.DateTimeStyles.RoundtripKind);
                case "DateTimeOffset": return DateTimeOffset.Parse(value.GetString(), inv, System.Globalization.DateTimeStyles.RoundtripKind);
                case "TimeSpan": return TimeSpan.ParseExact(value.GetString(), "c", inv);
                case "Guid": return Guid.Parse(value.GetString());
                default: throw new FormatException("unknown type " + type);
            }
        }
    }

    /// <summary>The app's isolated storage: a folder in its data directory.</summary>
    internal sealed class PhoneIsolatedStorage : IIsolatedStorageFile
    {
        private readonly string _root;

        public PhoneIsolatedStorage(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        private string Full(string path) => Path.Combine(_root, path.TrimStart('/', '\\'));

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
