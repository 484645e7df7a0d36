// Stand-in for the Android host: the platform's Essentials (storage on the data folder, device facts, and apps it hands off to).
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AndroidHost;

static class HostEssentials
{
    public static void Install(string dataDir, Func<Assembly> app, Action<string> emit, Queue<string> picks, HostDispatcher ui)
    {
        var apps = new Apps(emit, picks);
        Set(typeof(Preferences), "SetDefault", new JsonStore(Path.Combine(dataDir, "preferences.json")));
        Set(typeof(SecureStorage), "SetDefault", new JsonStore(Path.Combine(dataDir, "securestorage.json")));
        Set(typeof(FileSystem), "SetCurrent", new Files(dataDir));
        Set(typeof(Connectivity), "SetCurrent", new Network());
        Set(typeof(AppInfo), "SetCurrent", new App(app, emit));
        Set(typeof(DeviceInfo), "SetCurrent", new Device());
        Set(typeof(DeviceDisplay), "SetCurrent", new Display());
        foreach (var t in new[] { typeof(Launcher), typeof(Browser), typeof(Share), typeof(Email), typeof(Sms), typeof(Clipboard), typeof(MediaPicker), typeof(TextToSpeech) })
            Set(t, "SetDefault", apps);
        Set(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => !ui.IsDispatchRequired), (Action<Action>)(a => ui.Dispatch(a)));
        PlatformPart.Patch();
    }

    static void Set(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

    static string Line(string s) => s?.ReplaceLineEndings(" ");

    // Preferences (a JSON file of shared names to keys to values) and SecureStorage (one of keys to values).
    sealed class JsonStore : IPreferences, ISecureStorage
    {
        readonly string file;
        readonly Dictionary<string, Dictionary<string, string>> data;

        public JsonStore(string file)
        {
            this.file = file;
            data = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file)) : new();
        }

        Dictionary<string, string> Shared(string name) =>
            data.TryGetValue(name ?? "", out var d) ? d : data[name ?? ""] = new();

        void Save() => File.WriteAllText(file, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));

        public bool ContainsKey(string key, string sharedName = null) { lock (data) return Shared(sharedName).ContainsKey(key); }
        public void Remove(string key, string sharedName = null) { lock (data) { Shared(sharedName).Remove(key); Save(); } }
        public void Clear(string sharedName = null) { lock (data) { Shared(sharedName).Clear(); Save(); } }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            if (value == null) { Remove(key, sharedName); return; }
            var text = value switch
            {
                DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString()
            };
            lock (data) { Shared(sharedName)[key] = text; Save(); }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            string text;
            lock (data)
                if (!Shared(sharedName).TryGetValue(key, out text))
                    return defaultValue;
            object value = typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
                : typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture)
                : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            return (T)value;
        }

        public Task<string> GetAsync(string key) => Task.FromResult(Get<string>(key, null));
        public Task SetAsync(string key, string value) { Set(key, value); return Task.CompletedTask; }
        bool ISecureStorage.Remove(string key) { var had = ContainsKey(key); Remove(key); return had; }
        public void RemoveAll() => Clear();
    }

    sealed class Files(string dataDir) : IFileSystem
    {
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(dataDir, "cache")).FullName;
        public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(dataDir, "files")).FullName;
        // App package files (MauiAsset) are read from beside the program.
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    sealed class Network : IConnectivity
    {
        /// <summary>
        /// The network is always Wi-Fi with internet access, and ConnectivityChanged is never
        /// raised, unlike MAUI, which reads the device's connection and raises the event when it
        /// changes.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];
        public NetworkAccess NetworkAccess => NetworkAccess.Internet;
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    sealed class App(Func<Assembly> app, Action<string> emit) : IAppInfo
    {
        public string Name => app().GetName().Name;
        public string PackageName => "se." + Name.ToLowerInvariant();
        public Version Version => app().GetName().Version;
        public string VersionString => Version.ToString(3);
        public string BuildString => Math.Max(Version.Revision, 0).ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// This is always Light, whereas MAUI reports the theme the system is set to.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
        /// <summary>
        /// This prints a line instead of opening the app's settings screen as MAUI does.
        /// </summary>
        public void ShowSettingsUI() => emit("OPEN settings:" + PackageName);
    }

    sealed class Device : IDeviceInfo
    {
        /// <summary>
        /// These are fixed values for one phone on Android 14, where MAUI's DeviceInfo reads them
        /// from the device it runs on.
        /// </summary>
        public string Model => "Pixel 7";
        public string Manufacturer => "Google";
        public string Name => "Pixel 7";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    sealed class Display : IDeviceDisplay
    {
        /// <summary>
        /// KeepScreenOn only stores the flag, and the display is a fixed 1080 by 2400 portrait
        /// screen whose change event never fires; MAUI applies the flag to the window and reports
        /// the real display.
        /// </summary>
        public bool KeepScreenOn { get; set; }
        public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    // The apps the phone hands off to: they print what they were asked; the picker returns the files queued by `pick`.
    sealed class Apps(Action<string> emit, Queue<string> picks) : ILauncher, IBrowser, IShare, IEmail, ISms, IClipboard, IMediaPicker, ITextToSpeech
    {
        string clip;

        Task<bool> Open(object what) { emit("OPEN " + what); return Task.FromResult(true); }
        /// <summary>
        /// Every URI counts as openable, and every open only prints a line and reports success;
        /// MAUI asks the system whether an app can handle it and starts that app.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) => Open(uri);
        public Task<bool> OpenAsync(OpenFileRequest request) => Open(request.File.FullPath);
        public Task<bool> TryOpenAsync(Uri uri) => Open(uri);
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Open(uri);

        Task Shared(string title, params object[] what) { emit($"SHARE {Line(title)}: {Line(string.Join(" ", what.Where(w => w != null)))}"); return Task.CompletedTask; }
        public Task RequestAsync(ShareTextRequest r) => Shared(r.Title, r.Subject, r.Text, r.Uri);
        public Task RequestAsync(ShareFileRequest r) => Shared(r.Title, r.File.FullPath);
        public Task RequestAsync(ShareMultipleFilesRequest r) => Shared(r.Title, r.Files.Select(f => f.FullPath).ToArray());

        public bool IsComposeSupported => true;
        public Task ComposeAsync(EmailMessage m) { emit($"EMAIL {string.Join(",", m.To ?? [])}: {Line(m.Subject)}: {Line(m.Body)}"); return Task.CompletedTask; }
        public Task ComposeAsync(SmsMessage m) { emit($"SMS {string.Join(",", m.Recipients ?? [])}: {Line(m.Body)}"); return Task.CompletedTask; }

        public bool HasText => !string.IsNullOrEmpty(clip);
        public event EventHandler<EventArgs> ClipboardContentChanged;
        public Task SetTextAsync(string text) { clip = text; emit("CLIPBOARD " + Line(text)); ClipboardContentChanged?.Invoke(this, EventArgs.Empty); return Task.CompletedTask; }
        public Task<string> GetTextAsync() => Task.FromResult(clip);

        public bool IsCaptureSupported => true;
        /// <summary>
        /// The pickers show no UI and return the paths the host queued; with none queued they give
        /// null.
        /// </summary>
        FileResult Next() { lock (picks) return picks.Count > 0 ? new FileResult(Path.GetFullPath(picks.Dequeue())) : null; }
        List<FileResult> All() { var all = new List<FileResult>(); for (var f = Next(); f != null; f = Next()) all.Add(f); return all; }
        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Next());
        public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => Task.FromResult(All());
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Next());
        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.FromResult(Next());
        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => Task.FromResult(All());
        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Task.FromResult(Next());

        // The voices a phone has: the Nordic languages the app reads aloud in, and English.
        public Task<IEnumerable<Locale>> GetLocalesAsync() => Task.FromResult(new[] { "sv-SE", "nb-NO", "da-DK", "fi-FI", "en-US" }
            .Select(l => (Locale)typeof(Locale).GetConstructors(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .First(c => c.GetParameters().Length == 4).Invoke(new object[] { l, l[3..], l, l })));
        /// <summary>
        /// This prints the text and completes at once, while MAUI's TextToSpeech speaks it and
        /// completes when speech ends.
        /// </summary>
        public Task SpeakAsync(string text, SpeechOptions options = null, CancellationToken cancelToken = default) { emit($"SPEAK {options?.Locale?.Language}: {Line(text)}"); return Task.CompletedTask; }
    }
}

// Essentials' members that only a platform build carries (net10.0's portable build throws for them), given the phone's behaviour with Harmony:
// the user grants every permission asked for; a picked file opens at its path; its content type comes from its extension.
static class PlatformPart
{
    static readonly HarmonyLib.Harmony harmony = new("AndroidHost.Essentials");

    public static void Patch()
    {
        if (HarmonyLib.Harmony.HasAnyPatches(harmony.Id))
            return;
        var permission = typeof(Permissions.BasePlatformPermission);
        foreach (var name in new[] { "CheckStatusAsync", "RequestAsync" })
            Prefix(permission, name, nameof(Granted));
        Prefix(typeof(FileBase), "PlatformOpenReadAsync", nameof(OpenRead));
        Prefix(typeof(FileBase), "PlatformGetContentType", nameof(ContentType));
    }

    static void Prefix(Type type, string name, string prefix) =>
        harmony.Patch(HarmonyLib.AccessTools.DeclaredMethod(type, name) ?? throw new MissingMethodException(type.Name, name),
            new HarmonyLib.HarmonyMethod(typeof(PlatformPart), prefix));

    /// <summary>
    /// Every permission check and request gives Granted without asking, where MAUI on Android
    /// checks the manifest and prompts the user.
    /// </summary>
    static bool Granted(ref Task<PermissionStatus> __result) { __result = Task.FromResult(PermissionStatus.Granted); return false; }

    static bool OpenRead(FileBase __instance, ref Task<Stream> __result) { __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath)); return false; }

    // Android's MIME type map, for the files this app picks and makes.
    static bool ContentType(string extension, ref string __result)
    {
        // Only these extensions are known, and any other gives null; Android's MIME type map
        // covers many more.
        __result = extension?.TrimStart('.').ToLowerInvariant() switch
        {
            "jpg" or "jpeg" => "image/jpeg", "png" => "image/png", "gif" => "image/gif", "webp" => "image/webp", "bmp" => "image/bmp",
            "heic" => "image/heic", "pdf" => "application/pdf", "mp4" => "video/mp4", "txt" => "text/plain", _ => null
        };
        return false;
    }
}
