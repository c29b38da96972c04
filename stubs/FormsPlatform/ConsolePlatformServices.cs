// Stand-in for Xamarin.Forms' platform layer (Xamarin.Forms.Platform.Android needs a device): Device.PlatformServices for a console. See README.md.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenraLix.Stubs.FormsPlatform
{
    /// <summary>IPlatformServices of an Android phone, run in this process: the "main thread" is whatever thread calls.</summary>
    internal sealed class ConsolePlatformServices : IPlatformServices
    {
        static readonly HttpClient s_http = new HttpClient();

        public bool IsInvokeRequired => !MainLoop.IsMainThread;

        /// <summary>
        /// Always Light in this stub, whereas Android reports the theme that follows the device's
        /// night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            MainLoop.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new ConsoleTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // Android's sizes (sp, which are device-independent units here).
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
        /// Every name gives Color.Default in this stub, whereas Android maps the names of its
        /// platform colors to the device's colors.
        /// </summary>
        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await s_http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new FolderStorage(Path.Combine(Xamarin.Essentials.DeviceFolder.Path, "isolated-storage"));
        }

        public void OpenUriAction(Uri uri)
        {
            // Only prints the URI in this stub, whereas Android starts an activity to view it.
            Console.Out.WriteLine("[open] " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // A one-shot timer re-armed after each call, so calls never overlap; stops when the callback says false.
            Timer timer = null;
            timer = new Timer(_ => MainLoop.Post(() =>
            {
                bool again;
                try
                {
                    again = callback();
                }
                catch (Exception ex)
                {
                    // A throwing callback is written to Console.Error and stops the timer in this
                    // stub, whereas Android's timer does not catch the exception.
                    Console.Error.WriteLine("[timer] " + ex.GetType().Name + ": " + ex.Message);
                    again = false;
                }
                if (again)
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }), null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            ConsolePlatform.OnQuit();
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return NativeSize.Estimate(view, widthConstraint, heightConstraint);
        }
    }

    /// <summary>Animation ticker: a real 16 ms timer.</summary>
    internal sealed class ConsoleTicker : Ticker
    {
        readonly object _gate = new object();
        Timer _timer;

        protected override void EnableTimer()
        {
            lock (_gate)
            {
                if (_timer == null)
                {
                    _timer = new Timer(_ => MainLoop.Post(Tick), null, 16, 16);
                }
            }
        }

        protected override void DisableTimer()
        {
            lock (_gate)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        void Tick()
        {
            lock (_gate)
            {
                if (_timer == null)
                {
                    return;
                }
            }
            try
            {
                SendSignals();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("[ticker] " + ex.GetType().Name + ": " + ex.Message);
            }
        }
    }

    /// <summary>A phone screen: 1080 x 1920 pixels at 2.625 pixels a unit, portrait.</summary>
    internal sealed class ConsoleDeviceInfo : DeviceInfo
    {
        const double Scale = 2.625;

        public ConsoleDeviceInfo()
        {
            // Screen size and orientation are fixed in this stub and never change, whereas Android
            // reads them from the display and updates them when the device rotates.
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / Scale, 1920 / Scale);

        public override double ScalingFactor => Scale;
    }

    /// <summary>The application's file store, kept in a folder of the device folder.</summary>
    internal sealed class FolderStorage : IIsolatedStorageFile
    {
        readonly string _root;

        public FolderStorage(string root)
        {
            _root = root;
            Directory.CreateDirectory(_root);
        }

        string Full(string path)
        {
            return Path.Combine(_root, path.TrimStart('/', '\\'));
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.FromResult(true);
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Full(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path)), TimeSpan.Zero));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
