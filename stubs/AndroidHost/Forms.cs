// Stand-in for the Xamarin.Forms Android platform's start-up (Xamarin.Forms.Forms) and the services it
// gives Xamarin.Forms Core: the platform services on the main looper, device info, system resources and
// the registered renderers.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices(Host.MainLooper);
            Device.Info = new AndroidDeviceInfo();
            Ticker.SetDefault(new LooperTicker(Host.MainLooper));
            // Always Phone here, whereas Xamarin.Forms on Android picks Phone or Tablet from the
            // device's screen width.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();

            // Every label and button gets a renderer; the app's [assembly: ExportRenderer] ones replace these.
            Registrar.Registered.Register(typeof(Label), typeof(LabelRenderer));
            // Only these two built-in renderers are set here, whereas Xamarin.Forms on Android
            // provides renderers for all its built-in elements.
            Registrar.Registered.Register(typeof(Button), typeof(ButtonRenderer));
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

            FormsPlatform.SubscribeToDialogs();
        }
    }

    /// <summary>Registers a renderer: the first type is the Forms element, the second its renderer.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient HttpClient = new HttpClient();
        private readonly Looper looper;

        internal AndroidPlatformServices(Looper looper)
        {
            this.looper = looper;
        }

        public bool IsInvokeRequired => !looper.IsCurrentThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, whereas Xamarin.Forms on Android follows the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => looper.Post(action);

        public Ticker CreateTicker() => new LooperTicker(looper);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Android's text sizes, in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 14;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 20;
                default: return 14;
            }
        }

        /// <summary>The stand-in draws nothing, so native views take no room.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await HttpClient.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        public void OpenUriAction(Uri uri) => Host.OpenUri(uri);

        public void QuitApplication() => Host.Stop();

        /// <summary>Runs the callback on the main thread every interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                {
                    looper.PostDelayed(Tick, interval);
                }
            }

            looper.PostDelayed(Tick, interval);
        }
    }

    /// <summary>Animation frames every 16 ms on the main thread while animations run.</summary>
    internal sealed class LooperTicker : Ticker
    {
        private readonly Looper looper;
        private int generation;

        internal LooperTicker(Looper looper)
        {
            this.looper = looper;
        }

        protected override void EnableTimer()
        {
            var current = ++generation;

            void Frame()
            {
                if (current == generation)
                {
                    SendSignals();
                    looper.PostDelayed(Frame, TimeSpan.FromMilliseconds(16));
                }
            }

            looper.PostDelayed(Frame, TimeSpan.FromMilliseconds(16));
        }

        protected override void DisableTimer() => generation++;
    }

    /// <summary>A phone screen of 360 by 640 points at three pixels a point.</summary>
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed sizes here, whereas Xamarin.Forms on Android reads them from the device's display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>The app uses none of the device styles, so Android adds no system resources.</summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The app's private files, in the data folder's files folder.</summary>
    internal sealed class AppStorage : IIsolatedStorageFile
    {
        private static string PathOf(string path) => Path.Combine(Host.DataDirectory, "files", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(PathOf(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(PathOf(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(PathOf(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(path)));
            return Task.FromResult<Stream>(new FileStream(PathOf(path), mode, access, share));
        }
    }
}
