// This machine's implementations of the MAUI Essentials device services that the app calls,
// handed to Essentials through its own seams (the internal SetDefault / SetCurrent that MAUI's
// platform start-up and its DI bridge use). Storage lives under the host's home folder;
// launcher, browser, e-mail, dialler and share report what they would open.
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace PelveTra.Host;

/// <summary>The device services of the host machine.</summary>
public sealed class DeviceServices(string home, Assembly appAssembly, Action<string> report)
    : ISecureStorage, IPreferences, IFileSystem, IAppInfo, IDeviceInfo, IConnectivity, ILauncher, IBrowser, IEmail, IPhoneDialer, IShare
{
    #region METHODS

    /// <summary>Hands every service to Essentials, and the main thread to MainThread.</summary>
    public void Install(MainLoop loop)
    {
        // Both folders exist before any service is handed over, so app code that writes under
        // AppDataDirectory or CacheDirectory finds its folder.
        Directory.CreateDirectory(AppDataDirectory);
        Directory.CreateDirectory(CacheDirectory);
        // IsMainThread is true only on the loop's own thread (no dispatch required there), and
        // BeginInvokeOnMainThread queues the action on the loop.
        Seam(typeof(MainThread), "SetCustomImplementation", new Func<bool>(() => !loop.IsDispatchRequired), new Action<Action>(a => loop.Dispatch(a)));
        // Every remaining facade gets this same object, so all services share one home folder and
        // one report callback.
        Seam(typeof(SecureStorage), "SetDefault", this);
        Seam(typeof(Preferences), "SetDefault", this);
        Seam(typeof(FileSystem), "SetCurrent", this);
        Seam(typeof(AppInfo), "SetCurrent", this);
        Seam(typeof(DeviceInfo), "SetCurrent", this);
        Seam(typeof(Connectivity), "SetCurrent", this);
        Seam(typeof(Launcher), "SetDefault", this);
        Seam(typeof(Browser), "SetDefault", this);
        Seam(typeof(Email), "SetDefault", this);
        Seam(typeof(PhoneDialer), "SetDefault", this);
        Seam(typeof(Share), "SetDefault", this);
    }

    /// <summary>
    /// Seam finds the static method by name, public or not, and invokes it. If a facade has no such
    /// method, GetMethod returns null and the call throws, so Install stops at that service.
    /// </summary>
    private static void Seam(Type facade, string name, params object[] args) =>
        facade.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, args);

    #endregion

    #region STORAGE

    /// <summary>
    /// One lock guards every store read and write, so one thread's read-modify-write in Save cannot
    /// interleave with another's. The lock is re-entrant, so Load can run inside Save.
    /// </summary>
    private readonly object sync = new();
    /// <summary>
    /// Each store is one JSON file in home; for example, "secure-storage" becomes
    /// home/secure-storage.json.
    /// </summary>
    private string StoreFile(string name) => Path.Combine(home, name + ".json");
    private Dictionary<string, string> Load(string name)
    {
        // A missing file reads as an empty dictionary, so the first Get on a fresh home returns
        // nothing rather than failing.
        lock (sync) return File.Exists(StoreFile(name)) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(StoreFile(name))) : [];
    }

    /// <summary>
    /// Save loads the whole store, applies the change, and rewrites the file. It always returns
    /// true.
    /// </summary>
    private bool Save(string name, Action<Dictionary<string, string>> change)
    {
        lock (sync)
        {
            var values = Load(name);
            change(values);
            File.WriteAllText(StoreFile(name), JsonSerializer.Serialize(values));
            return true;
        }
    }

    /// <summary>
    /// GetValueOrDefault returns null for an absent key.
    /// </summary>
    public Task<string> GetAsync(string key) => Task.FromResult(Load("secure-storage").GetValueOrDefault(key));
    public Task SetAsync(string key, string value) => Task.FromResult(Save("secure-storage", v => v[key] = value));

    public bool Remove(string key)
    {
        bool removed = false;
        // The lambda records whether the key was there, so Remove returns false for an unknown
        // key.
        Save("secure-storage", v => removed = v.Remove(key));
        return removed;
    }

    public void RemoveAll() => Save("secure-storage", v => v.Clear());
    /// <summary>
    /// A null or empty sharedName maps to "preferences"; "user" maps to "preferences-user".
    /// </summary>
    private static string PreferencesName(string sharedName) => "preferences" + (string.IsNullOrEmpty(sharedName) ? "" : "-" + sharedName);
    public bool ContainsKey(string key, string sharedName = null) => Load(PreferencesName(sharedName)).ContainsKey(key);
    public void Remove(string key, string sharedName = null) => Save(PreferencesName(sharedName), v => v.Remove(key));
    public void Clear(string sharedName = null) => Save(PreferencesName(sharedName), v => v.Clear());
    public void Set<T>(string key, T value, string sharedName = null) =>
        Save(PreferencesName(sharedName), v =>
        {
            // A null value deletes the key. A DateTime is stored as its ToBinary long, which keeps
            // its Kind; any other value is stored as JSON, so the string abc is saved with its
            // quotes.
            if (value is null) v.Remove(key);
            else v[key] = value is DateTime date ? date.ToBinary().ToString() : JsonSerializer.Serialize(value);
        });

    /// <summary>
    /// Get mirrors Set: an absent key gives defaultValue, a DateTime is rebuilt from the stored
    /// long, and anything else is JSON-deserialized as T.
    /// </summary>
    public T Get<T>(string key, T defaultValue, string sharedName = null) =>
        !Load(PreferencesName(sharedName)).TryGetValue(key, out var text) ? defaultValue
        : typeof(T) == typeof(DateTime) ? (T)(object)DateTime.FromBinary(long.Parse(text)) : JsonSerializer.Deserialize<T>(text);

    public string CacheDirectory => Path.Combine(home, "cache");
    public string AppDataDirectory => Path.Combine(home, "data");
    /// <summary>
    /// Package files are read from the folder of the running host, AppContext.BaseDirectory.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));

    #endregion

    #region APP AND DEVICE

    public string PackageName => appAssembly.GetName().Name;
    public string Name => appAssembly.GetName().Name;
    public string VersionString => Version.ToString(3);
    public Version Version => appAssembly.GetName().Version ?? new Version(1, 0, 0);
    public string BuildString => Version.Revision.ToString();
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    public void ShowSettingsUI() => report("settings: the app's settings page");
    public string Model => Environment.MachineName;
    public string Manufacturer => "PelveTra host";
    /// <summary>
    /// Explicit members keep the device's name and version (machine name, OS version) apart from
    /// the app's members that share those names.
    /// </summary>
    string IDeviceInfo.Name => Environment.MachineName;
    string IDeviceInfo.VersionString => Environment.OSVersion.Version.ToString();
    Version IDeviceInfo.Version => Environment.OSVersion.Version;

    /// <summary>
    /// The app is built for Android phones (MainActivity), so the host reports that platform.
    /// </summary>
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    /// <summary>
    /// The device is always a virtual phone on Ethernet with Internet access. ConnectivityChanged
    /// keeps no handlers, so it never fires.
    /// </summary>
    public DeviceType DeviceType => DeviceType.Virtual;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];
    public NetworkAccess NetworkAccess => NetworkAccess.Internet;
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }

    #endregion

    #region OUTSIDE APPS

    /// <summary>
    /// Did logs the action and returns a completed true, so app code awaiting an outside app
    /// carries on as if it had opened.
    /// </summary>
    private Task<bool> Did(string what)
    {
        report(what);
        return Task.FromResult(true);
    }

    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) => Did("launcher: open " + uri);
    public Task<bool> OpenAsync(OpenFileRequest request) => Did($"launcher: open file {request.File?.FullPath} ({request.Title})");
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Did("browser: open " + uri);
    public bool IsComposeSupported => true;
    /// <summary>
    /// A null message or null To list prints as empty.
    /// </summary>
    public Task ComposeAsync(EmailMessage message) => Did($"e-mail: to {string.Join(", ", message?.To ?? [])}, subject \"{message?.Subject}\", body \"{message?.Body}\"");
    public bool IsSupported => true;
    public void Open(string number) => Did("dialler: call " + number);
    /// <summary>
    /// TrimEnd drops the trailing space left when Uri is null.
    /// </summary>
    public Task RequestAsync(ShareTextRequest request) => Did($"share: {request.Title} {request.Text} {request.Uri}".TrimEnd());
    public Task RequestAsync(ShareFileRequest request) => Did($"share: file {request.File?.FullPath} ({request.Title})");
    public Task RequestAsync(ShareMultipleFilesRequest request) => Did($"share: files {string.Join(", ", request.Files?.Select(f => f.FullPath) ?? [])} ({request.Title})");

    #endregion
}
