// The phone stand-in (no Android here): starts the app's launcher activity on a main thread, plays
// Android (system services, broadcasts, permissions, activities, toasts) and Forms' Android platform
// (platform services, alerts, the screen), prints the screen as text and takes the user's commands,
// one a line: tap N, type N TEXT, pick N I, pick I, refresh N, ok, cancel, back, sleep, resume, show,
// help, quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace Android.StandIn
{
    public sealed class Phone
    {
        private const string Help =
            "Commands: tap N | type N TEXT | pick N I (picker item, or date yyyy-MM-dd) | pick I (in the open dialog) | " +
            "refresh N (pull a list) | ok | cancel | back | sleep | resume | show | help | quit";

        private static readonly HttpClient Http = new HttpClient();

        private readonly Assembly _head;
        private readonly TextWriter _out;
        private readonly object _outLock = new object();
        private readonly StringBuilder _transcript = new StringBuilder();
        private readonly TaskCompletionSource<int> _exit = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly List<PhoneDialog> _dialogs = new List<PhoneDialog>();
        private readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> _receivers = new List<(BroadcastReceiver, IntentFilter)>();
        private readonly ConditionalWeakTable<WebView, WebLoad> _webLoads = new ConditionalWeakTable<WebView, WebLoad>();
        private readonly ConditionalWeakTable<FlyoutPage, object> _drawers = new ConditionalWeakTable<FlyoutPage, object>();
        private readonly ScreenRenderer _renderer;
        private PhoneDeviceInfo _deviceInfo;
        private Application _app;
        private Page _appearedPage;
        private volatile ScreenShot _shown;
        private Timer _renderTimer;
        private Timer _watchdog;
        private int _renderQueued;
        private bool _stopped;
        private volatile bool _finished;
        private bool _subscribed;
        private long _pingSent;
        private volatile bool _pingPending;
        private bool _anrReported;

        private Phone(Assembly head, TextWriter output, string dataDirectory)
        {
            _head = head ?? throw new ArgumentNullException(nameof(head));
            _out = output ?? TextWriter.Null;
            DataDirectory = Path.GetFullPath(dataDirectory ?? PhoneSettings.DataDirectory);
            Manifest = AppManifest.Find(head);
            Directory.CreateDirectory(AppDataDirectory);
            Directory.CreateDirectory(Path.Combine(ExternalStorageDirectory, Android.OS.Environment.DirectoryDownloads));
            MainLooper = new Looper(Crash);
            PackageManager = new PhonePackageManager(Manifest);
            DownloadManager = new DownloadManager(this);
            Properties = new PropertiesStore(Path.Combine(AppDataDirectory, "files", "PropertyStore.json"));
            ApplicationContext = new Android.App.Application();
            _renderer = new ScreenRenderer(WebState, EnablePlatform);
        }

        /// <summary>The phone running in this process.</summary>
        public static Phone Current { get; private set; }

        /// <summary>The phone's storage folder (EVDAREN_PHONE_DIR, else ~/.evdaren-phone).</summary>
        public string DataDirectory { get; }

        /// <summary>The shared storage (its Download folder gets the DownloadManager's files).</summary>
        public string ExternalStorageDirectory => DataDirectory;

        /// <summary>The app's private data (Application.Properties are in files/PropertyStore.json).</summary>
        public string AppDataDirectory => Path.Combine(DataDirectory, "data", Manifest.Package);

        public string PropertiesFile => Properties.FilePath;

        public AppManifest Manifest { get; }

        public Looper MainLooper { get; }

        public Activity Activity { get; private set; }

        /// <summary>Completes with the exit code when the app has ended (0: finished, 1: crashed, 2: killed not answering).</summary>
        public Task<int> Exited => _exit.Task;

        /// <summary>The last screen printed.</summary>
        public string Screen => _shown?.Text;

        /// <summary>Everything printed so far.</summary>
        public string Transcript
        {
            get { lock (_outLock) return _transcript.ToString(); }
        }

        /// <summary>Raised with each text printed (screens, toasts, alerts...).</summary>
        public event Action<string> Printed;

        internal Android.Content.Context ApplicationContext { get; }

        internal PackageManager PackageManager { get; }

        internal DownloadManager DownloadManager { get; }

        internal PropertiesStore Properties { get; }

        // ---------------------------------------------------------------- starting and running

        /// <summary>Starts the head's launcher activity on a new phone; one phone at a time in a process.</summary>
        public static Phone Start(Assembly head, TextWriter output = null, string dataDirectory = null)
        {
            if (Current != null && !Current.Exited.IsCompleted)
                throw new InvalidOperationException("A phone is already running in this process.");
            var phone = new Phone(head, output, dataDirectory);
            Current = phone;
            phone.Launch();
            return phone;
        }

        /// <summary>Runs the app with commands from input (one a line) until it ends; returns the exit code.</summary>
        public static int Run(Assembly head, TextReader input, TextWriter output)
        {
            var phone = Start(head, output);
            var reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while (!phone.Exited.IsCompleted && (line = input.ReadLine()) != null)
                        phone.Send(line);
                }
                catch (IOException)
                {
                }
                phone.Send("quit");
            }) { IsBackground = true, Name = "input" };
            reader.Start();
            int code = phone.Exited.GetAwaiter().GetResult();
            lock (phone._outLock) phone._out.Flush();
            return code;
        }

        /// <summary>Gives the phone one command line (it runs on the main thread, after what is queued there).</summary>
        public void Send(string commandLine)
        {
            if (_finished) return;
            MainLooper.Post(() => Execute(commandLine ?? ""));
            if ((commandLine ?? "").Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
            {
                // Like the system closing an app that does not answer: if the main thread cannot
                // finish the activity in time, the app is killed.
                Task.Delay(QuitTimeout).ContinueWith(_ =>
                {
                    if (Exited.IsCompleted) return;
                    _finished = true;
                    Print("Killed: the main thread did not answer for " + QuitTimeout.TotalSeconds + " s\n");
                    Exit(2);
                });
            }
        }

        /// <summary>How long quit waits for the main thread before the app is killed (exit code 2).</summary>
        public static TimeSpan QuitTimeout { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>Waits until a printed screen satisfies the predicate; returns it, or null after the timeout.</summary>
        public string WaitForScreen(Func<string, bool> predicate, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                var screen = Screen;
                if (screen != null && predicate(screen)) return screen;
                if (DateTime.UtcNow >= end || Exited.IsCompleted) return null;
                Thread.Sleep(20);
            }
        }

        private void Launch()
        {
            MainLooper.Post(() =>
            {
                var type = _head.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (type == null)
                    throw new InvalidOperationException(_head.GetName().Name + " has no activity marked [Activity(MainLauncher = true)].");
                Activity = (Activity)Activator.CreateInstance(type);
                Activity.PerformCreate(null);
                Activity.PerformStart();
                Activity.PerformResume();
                Render(true);
            });
            _renderTimer = new Timer(_ => RequestRender(), null, 200, 200);
            _watchdog = new Timer(_ => Watch(), null, 1000, 1000);
        }

        // ---------------------------------------------------------------- Forms' Android platform

        internal void InitForms(Android.Content.Context activity)
        {
            Device.PlatformServices = new PhonePlatformServices(this);
            Device.Info = _deviceInfo = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Registrar.ExtraAssemblies = AppAssemblies();
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
            DependencyService.RegisterSingleton<IDeserializer>(Properties);
        }

        /// <summary>The loaded assemblies plus the head and what it references, where [assembly: Dependency] classes are looked for.</summary>
        internal Assembly[] AppAssemblies()
        {
            var list = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
            void Add(Assembly assembly)
            {
                if (!list.Contains(assembly)) list.Add(assembly);
            }
            Add(_head);
            foreach (var name in _head.GetReferencedAssemblies())
            {
                try { Add(Assembly.Load(name)); }
                catch (IOException) { }
                catch (BadImageFormatException) { }
            }
            return list.ToArray();
        }

        internal void LoadApplication(Activity activity, Application app)
        {
            _app = app;
            Application.SetCurrentApplication(app);
            app.DescendantAdded += (s, e) => EnablePlatform(e.Element);
            app.ModalPushing += (s, e) => EnablePlatform(e.Modal);
            app.ModalPushed += (s, e) => RequestRender();
            app.ModalPopped += (s, e) => RequestRender();
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage) || app.MainPage == null) return;
                // As Android's platform does on a new main page: the modal pages are dropped.
                foreach (var modal in app.MainPage.Navigation.ModalStack.ToList()) app.MainPage.Navigation.PopModalAsync(false);
                EnablePlatform(app.MainPage);
            };
            EnablePlatform(app);

            if (!_subscribed)
            {
                _subscribed = true;
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName,
                    (page, args) => MainLooper.Post(() => ShowDialog(new AlertDialog(args))));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName,
                    (page, args) => MainLooper.Post(() => ShowDialog(new ActionSheetDialog(args))));
            }
        }

        /// <summary>What a renderer does for each element it draws: marks it as on the platform, so pending alerts go out.</summary>
        private void EnablePlatform(Element element)
        {
            if (element == null) return;
            var all = new List<Element> { element };
            all.AddRange(((IElementController)element).Descendants());
            foreach (var e in all)
                if (e is VisualElement visual && !visual.IsPlatformEnabled)
                    visual.IsPlatformEnabled = true;
            if (element is Application app && app.MainPage != null)
                foreach (var modal in app.MainPage.Navigation.ModalStack.ToList())
                    EnablePlatform(modal);
        }

        private void ShowDialog(PhoneDialog dialog)
        {
            _dialogs.Add(dialog);
            Render(false);
        }

        // ---------------------------------------------------------------- the screen

        private void RequestRender()
        {
            if (_finished || Interlocked.Exchange(ref _renderQueued, 1) == 1) return;
            MainLooper.Post(() =>
            {
                Interlocked.Exchange(ref _renderQueued, 0);
                Render(false);
            });
        }

        /// <summary>Draws the screen (on the main thread) and prints it when forced or changed.</summary>
        private void Render(bool force)
        {
            if (_finished || Activity == null) return;
            ScreenShot shot;
            if (_stopped)
            {
                shot = new ScreenShot { Text = "=== (home screen) ===\n=== end ===\n", Targets = new List<Target>() };
            }
            else
            {
                if (_app != null) EnablePlatform(_app);
                HookDrawers(ScreenRenderer.RootPage(_app));
                UpdateAppearing();
                shot = _renderer.Render(_app, _dialogs);
            }
            if (force || _shown == null || shot.Text != _shown.Text)
            {
                _shown = shot;
                Print(shot.Text);
            }
            else _shown = shot; // same text, but taps go to the elements shown now
        }

        /// <summary>Like the Android flyout renderer: the back key closes an open drawer.</summary>
        private void HookDrawers(Page page)
        {
            while (page != null)
            {
                if (page is NavigationPage nav)
                {
                    page = nav.CurrentPage;
                }
                else if (page is FlyoutPage flyout)
                {
                    if (!_drawers.TryGetValue(flyout, out _))
                    {
                        _drawers.Add(flyout, null);
                        flyout.BackButtonPressed += (s, e) =>
                        {
                            if (!flyout.IsPresented || !flyout.CanChangeIsPresented) return;
                            flyout.IsPresented = false;
                            e.Handled = true;
                        };
                    }
                    page = flyout.Detail;
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>Like the platform, tells the top-level page when it comes on or leaves the screen.</summary>
        private void UpdateAppearing()
        {
            var root = ScreenRenderer.RootPage(_app);
            if (root == _appearedPage) return;
            _appearedPage?.SendDisappearing();
            _appearedPage = root;
            root?.SendAppearing();
        }

        private sealed class WebLoad
        {
            public WebViewSource Source;
            public string State;
        }

        /// <summary>A web view's line; the first time a source is shown it is loaded, with Navigating and Navigated as on Android.</summary>
        private string WebState(WebView web)
        {
            var uriProperty = web.GetType().GetProperty("Uri", typeof(string));
            if (uriProperty != null && web.Source == null)
                return "WebView " + ScreenRenderer.Q((string)uriProperty.GetValue(web));

            switch (web.Source)
            {
                case UrlWebViewSource url:
                    var load = _webLoads.GetValue(web, _ => new WebLoad());
                    if (load.Source != url) StartLoad(web, url, load);
                    return "WebView " + ScreenRenderer.Q(url.Url) + " " + load.State;
                case HtmlWebViewSource html:
                    var text = ScreenRenderer.HtmlText(html.Html);
                    if (text.Length > 300) text = text.Substring(0, 300) + "...";
                    return "WebView html " + ScreenRenderer.Q(text);
                default:
                    return "WebView";
            }
        }

        private void StartLoad(WebView web, UrlWebViewSource source, WebLoad load)
        {
            load.Source = source;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, source.Url);
            web.SendNavigating(navigating);
            if (navigating.Cancel)
            {
                load.State = "cancelled";
                return;
            }
            load.State = "loading";
            Task.Run(async () =>
            {
                var result = WebNavigationResult.Success;
                try
                {
                    using (var response = await Http.GetAsync(source.Url).ConfigureAwait(false))
                    {
                    }
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException || e is InvalidOperationException)
                {
                    result = WebNavigationResult.Failure;
                }
                MainLooper.Post(() =>
                {
                    if (load.Source != source) return;
                    load.State = result == WebNavigationResult.Success ? "loaded" : "failed";
                    web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, source.Url, result));
                    Render(false);
                });
            });
        }

        // ---------------------------------------------------------------- commands

        private void Execute(string commandLine)
        {
            if (_finished) return;
            var line = commandLine.Trim();
            if (line.Length == 0) return;
            var parts = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            var command = parts[0].ToLowerInvariant();
            string error = null;
            switch (command)
            {
                case "show":
                    break;
                case "help":
                    Print(Help + "\n");
                    break;
                case "tap":
                    error = Tap(parts);
                    break;
                case "type":
                    error = TypeText(line);
                    break;
                case "pick":
                    error = Pick(parts);
                    break;
                case "refresh":
                    error = Refresh(parts);
                    break;
                case "ok":
                case "cancel":
                    if (_dialogs.Count == 0) error = "no dialog is open";
                    else
                    {
                        var top = _dialogs[_dialogs.Count - 1];
                        error = command == "ok" ? top.Ok() : top.Cancel();
                        if (error == null) _dialogs.Remove(top);
                    }
                    break;
                case "back":
                    if (_dialogs.Count > 0)
                    {
                        var top = _dialogs[_dialogs.Count - 1];
                        _dialogs.Remove(top);
                        top.Dismiss();
                    }
                    else if (!_stopped)
                    {
                        Activity?.OnBackPressed();
                    }
                    break;
                case "sleep":
                    if (!_stopped && Activity != null)
                    {
                        Activity.PerformPause();
                        Activity.PerformStop();
                        _stopped = true;
                    }
                    break;
                case "resume":
                    if (_stopped && Activity != null)
                    {
                        _stopped = false;
                        Activity.PerformStart();
                        Activity.PerformResume();
                    }
                    break;
                case "quit":
                    Activity?.Finish();
                    return;
                default:
                    error = "unknown command: " + parts[0] + " (help lists them)";
                    break;
            }
            if (error != null) Print("? " + error + "\n");
            // Drawn after what the command queued on the main thread has run.
            MainLooper.Post(() => Render(true));
        }

        private Target FindTarget(string number, out string error)
        {
            error = null;
            if (_stopped) { error = "the app is in the background (resume)"; return null; }
            if (_dialogs.Count > 0) { error = "a dialog is open: ok, cancel, pick or back"; return null; }
            var targets = _shown?.Targets ?? new List<Target>();
            if (!int.TryParse(number, out var n) || n < 1 || n > targets.Count)
            {
                error = "no element " + number + " on the screen";
                return null;
            }
            return targets[n - 1];
        }

        private string Tap(string[] parts)
        {
            if (parts.Length < 2) return "tap N";
            var target = FindTarget(parts[1], out var error);
            if (target == null) return error;
            if (target.Element is VisualElement visual && !visual.IsEnabled && target.Kind != TargetKind.Row && target.Kind != TargetKind.TableRow)
                return "[" + target.Number + "] is disabled";

            switch (target.Kind)
            {
                case TargetKind.Button:
                    if (target.Element is Button button) button.SendClicked();
                    else ((ImageButton)target.Element).SendClicked();
                    return null;
                case TargetKind.Entry:
                    return "[" + target.Number + "] takes text: type " + target.Number + " TEXT";
                case TargetKind.Picker:
                    _dialogs.Add(new PickerDialog((Picker)target.Element));
                    return null;
                case TargetKind.DatePicker:
                    _dialogs.Add(new DatePickerDialog((DatePicker)target.Element));
                    return null;
                case TargetKind.TimePicker:
                    _dialogs.Add(new TimePickerDialog((TimePicker)target.Element));
                    return null;
                case TargetKind.Switch:
                    var toggle = (Switch)target.Element;
                    ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    return null;
                case TargetKind.CheckBox:
                    var check = (CheckBox)target.Element;
                    ((IElementController)check).SetValueFromRenderer(CheckBox.IsCheckedProperty, !check.IsChecked);
                    return null;
                case TargetKind.Tap:
                    var view = (View)target.Element;
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList())
                        tap.SendTapped(view);
                    return null;
                case TargetKind.Row:
                    if (!target.List.IsEnabled || !target.Cell.IsEnabled) return "[" + target.Number + "] is disabled";
                    if (target.List.IsGroupingEnabled) target.List.NotifyRowTapped(target.Group, target.Index, target.Cell);
                    else target.List.NotifyRowTapped(target.Index, target.Cell);
                    return null;
                case TargetKind.TableRow:
                    if (!target.Table.IsEnabled || !target.Cell.IsEnabled) return "[" + target.Number + "] is disabled";
                    if (target.Cell is SwitchCell switchCell) switchCell.On = !switchCell.On;
                    else if (target.Cell is EntryCell) return "[" + target.Number + "] takes text: type " + target.Number + " TEXT";
                    else ((ITableViewController)target.Table).Model.RowSelected(target.Group, target.Index);
                    return null;
                case TargetKind.ListView:
                    return "[" + target.Number + "] is a list: refresh " + target.Number + " pulls it, its rows have their own numbers";
                default:
                    return "nothing to tap";
            }
        }

        private string TypeText(string line)
        {
            var parts = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) return "type N TEXT";
            var target = FindTarget(parts[1], out var error);
            if (target == null) return error;
            var text = parts.Length > 2 ? parts[2] : "";
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') text = text.Substring(1, text.Length - 2);

            if (target.Kind == TargetKind.TableRow && target.Cell is EntryCell entryCell)
            {
                entryCell.Text = text;
                return null;
            }
            if (!(target.Element is InputView input) || target.Kind != TargetKind.Entry)
                return "[" + target.Number + "] takes no text";
            if (!input.IsEnabled) return "[" + target.Number + "] is disabled";
            if (input.IsReadOnly) return "[" + target.Number + "] is read-only";
            if (input.MaxLength >= 0 && text.Length > input.MaxLength) text = text.Substring(0, input.MaxLength);
            var property = input is Entry ? Entry.TextProperty : input is Editor ? Editor.TextProperty : input is SearchBar ? SearchBar.TextProperty : InputView.TextProperty;
            ((IElementController)input).SetValueFromRenderer(property, text);
            return null;
        }

        private string Pick(string[] parts)
        {
            if (parts.Length == 2)
            {
                if (_dialogs.Count == 0) return "no dialog is open: pick N I picks item I of element N";
                var top = _dialogs[_dialogs.Count - 1];
                var pickError = top.Pick(parts[1]);
                if (pickError == null) _dialogs.Remove(top);
                return pickError;
            }
            if (parts.Length < 3) return "pick N I";
            if (_dialogs.Count > 0 && !(_dialogs[_dialogs.Count - 1] is PickerDialog || _dialogs[_dialogs.Count - 1] is DatePickerDialog || _dialogs[_dialogs.Count - 1] is TimePickerDialog))
                return "a dialog is open: ok, cancel, pick I or back";
            _dialogs.RemoveAll(d => d is PickerDialog || d is DatePickerDialog || d is TimePickerDialog);
            var target = FindTarget(parts[1], out var error);
            if (target == null) return error;
            if (target.Element is VisualElement visual && !visual.IsEnabled) return "[" + target.Number + "] is disabled";
            var choice = parts[2].Trim();
            switch (target.Kind)
            {
                case TargetKind.Picker: return PickerDialog.Select((Picker)target.Element, choice);
                case TargetKind.DatePicker: return DatePickerDialog.Select((DatePicker)target.Element, choice);
                case TargetKind.TimePicker: return TimePickerDialog.Select((TimePicker)target.Element, choice);
                default: return "[" + target.Number + "] is not a picker";
            }
        }

        private string Refresh(string[] parts)
        {
            if (parts.Length < 2) return "refresh N";
            var target = FindTarget(parts[1], out var error);
            if (target == null) return error;
            if (target.Kind != TargetKind.ListView) return "[" + target.Number + "] is not a list that can be pulled to refresh";
            var list = (ListView)target.Element;
            if (!list.IsEnabled) return "[" + target.Number + "] is disabled";
            ((IElementController)list).SetValueFromRenderer(ListView.IsRefreshingProperty, true);
            list.SendRefreshing();
            return null;
        }

        // ---------------------------------------------------------------- Android's side

        internal Java.Lang.Object GetSystemService(string name) =>
            name == Android.Content.Context.DownloadService ? DownloadManager : null;

        internal void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver == null) throw new ArgumentNullException(nameof(receiver));
            lock (_receivers) _receivers.Add((receiver, filter));
        }

        internal void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_receivers)
            {
                if (_receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new ArgumentException("Receiver not registered: " + receiver);
            }
        }

        /// <summary>Delivers a broadcast to the receivers registered for its action, on the main thread.</summary>
        internal void SendBroadcast(Intent intent)
        {
            // Only receivers registered at run time through RegisterReceiver get the broadcast,
            // and a filter is matched on its action alone. On Android, receivers declared in the
            // manifest can also receive it, and a filter's categories and data take part in the
            // match.
            MainLooper.Post(() =>
            {
                List<BroadcastReceiver> targets;
                lock (_receivers) targets = _receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
                foreach (var receiver in targets)
                    receiver.OnReceive(ApplicationContext, intent);
            });
        }

        /// <summary>Nothing else is installed: the phone says what it would open.</summary>
        internal void StartActivity(Android.Content.Context from, Intent intent)
        {
            // Unlike Android, nothing is started here: no activity is launched, and no
            // ActivityNotFoundException is thrown when nothing handles the intent. The intent is
            // only printed, with the file behind a download's content URI, and, for an APK install
            // intent, a note on whether the manifest and the read-URI flag would let the installer
            // open it.
            var text = "Start activity: " + intent;
            var file = DownloadManager.ResolveContentUri(intent.Data);
            if (file != null) text += " file " + file;
            if (intent.Type == "application/vnd.android.package-archive")
            {
                if (!Manifest.Declares(Android.Manifest.Permission.RequestInstallPackages))
                    text += " (blocked: the app does not declare REQUEST_INSTALL_PACKAGES)";
                else if ((intent.Data?.ToString() ?? "").StartsWith("content:", StringComparison.Ordinal) && (intent.Flags & ActivityFlags.GrantReadUriPermission) == 0)
                    text += " (the installer cannot read it: no FLAG_GRANT_READ_URI_PERMISSION)";
                else
                    text += " (package installer)";
            }
            Print(text + "\n");
        }

        /// <summary>A permission the manifest declares is granted; one it does not is denied.</summary>
        internal Permission CheckPermission(string permission) =>
            Manifest.Declares(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>
        /// Unlike Android, no permission dialog is shown and the user is never asked. Each result
        /// comes straight from the manifest: declared is granted, undeclared is denied. On Android,
        /// a dangerous permission the manifest declares stays denied until the user allows it. The
        /// callback is still posted to the main thread, so it arrives after the caller returns, as
        /// on Android.
        /// </summary>
        internal void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Print("Permission request: " + string.Join(", ", permissions) + "\n");
            var results = permissions.Select(CheckPermission).ToArray();
            MainLooper.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }

        /// <summary>
        /// Unlike Android, where a toast stays on screen for a while and then fades, the text is
        /// printed once and never appears on the rendered screen.
        /// </summary>
        internal void ShowToast(string text) => Print("Toast: " + text + "\n");

        internal void RequireMainThread(string message)
        {
            if (MainLooper.IsCurrentThread) return;
            Log("java.lang.RuntimeException: " + message + " (thread " + (Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString()) + ")");
            throw new Java.Lang.RuntimeException(message);
        }

        internal void Notify(string text) => Print("Notification: " + text + "\n");

        /// <summary>
        /// An orientation other than landscape or portrait, such as a sensor-based one, is printed
        /// as unspecified and sets the device info to not landscape. On Android, each requested
        /// orientation keeps its own behaviour.
        /// </summary>
        internal void OnOrientationRequested(Activity activity, ScreenOrientation orientation)
        {
            Print("Orientation: " + (orientation == ScreenOrientation.Landscape ? "landscape" : orientation == ScreenOrientation.Portrait ? "portrait" : "unspecified") + "\n");
            _deviceInfo?.SetLandscape(orientation == ScreenOrientation.Landscape);
        }

        internal void OnFullScreenChanged(Activity activity, bool fullScreen) =>
            Print("Full screen: " + (fullScreen ? "on" : "off") + "\n");

        /// <summary>The activity finishes: it pauses, stops (the app sleeps) and is destroyed; then the program ends.</summary>
        internal void OnActivityFinishing(Activity activity)
        {
            // Unlike Android, where finishing the last activity leaves the process alive,
            // finishing the launcher activity ends the program here. After destroy, a 300 ms pause
            // lets queued work reach the main thread, then exit code 0 is set. A finish call for
            // any other activity instance is ignored.
            if (activity != Activity) return;
            MainLooper.Post(() =>
            {
                if (_finished) return;
                if (!_stopped)
                {
                    activity.PerformPause();
                    activity.PerformStop();
                    _stopped = true;
                }
                activity.PerformDestroy();
                _finished = true;
                Print("Activity finished\n");
                // Work the app left running (saves of Application.Properties) gets a moment to reach
                // the main thread, then everything queued there runs before the end.
                Task.Delay(300).ContinueWith(_ => MainLooper.Post(() => Exit(0)));
            });
        }

        /// <summary>An exception nobody caught on the main thread: the app stops, as on Android.</summary>
        private void Crash(Exception e)
        {
            if (Exited.IsCompleted) return;
            _finished = true;
            Print("Crash: " + e + "\n");
            Log("FATAL EXCEPTION: main " + e);
            Exit(1);
        }

        private void Exit(int code)
        {
            _renderTimer?.Dispose();
            _watchdog?.Dispose();
            lock (_outLock) _out.Flush();
            MainLooper.Quit();
            _exit.TrySetResult(code);
        }

        /// <summary>Says when the main thread has not answered for 5 s (Android's "isn't responding").</summary>
        private void Watch()
        {
            // Unlike Android, which opens an "isn't responding" dialog letting the user wait or
            // close the app, a blocked main thread here only prints one ANR line per stall. The
            // app keeps running; only quit's timeout kills it. The ping posted at the end clears
            // the pending flag and the report once the loop answers, so a later stall is reported
            // again.
            if (_finished) return;
            long now = Environment.TickCount64;
            if (_pingPending)
            {
                if (!_anrReported && now - Interlocked.Read(ref _pingSent) > 5000)
                {
                    _anrReported = true;
                    Print("ANR: " + Manifest.Label + " isn't responding (the main thread is busy for more than 5 s)\n");
                }
                return;
            }
            _pingPending = true;
            Interlocked.Exchange(ref _pingSent, now);
            MainLooper.Post(() =>
            {
                _pingPending = false;
                _anrReported = false;
            });
        }

        internal void Print(string text)
        {
            lock (_outLock)
            {
                _transcript.Append(text);
                _out.Write(text);
                _out.Flush();
            }
            Printed?.Invoke(text);
        }

        /// <summary>The phone's log (logcat), on standard error.</summary>
        internal void Log(string text)
        {
            lock (_outLock)
            {
                Console.Error.WriteLine("I/phone: " + text);
            }
        }
    }
}
