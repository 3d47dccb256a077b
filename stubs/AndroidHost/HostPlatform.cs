// Stand-in for Xamarin.Forms' Android platform: one UI thread with its queue, timers, named
// sizes and an animation ticker that finishes at once. Nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    /// <summary>
    /// The UI thread's queue; it is the thread's SynchronizationContext, so awaits come back here.
    /// </summary>
    public class UiQueue : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public int ThreadId { get; } = Environment.CurrentManagedThreadId;

        public Action<Exception> Error { get; set; }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == ThreadId)
                d(state);
            else
            {
                using var done = new ManualResetEventSlim();
                _queue.Add(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        /// <summary>
        /// Runs what is queued until nothing came for quietMs, and at least until minMs passed.
        /// </summary>
        public void Drain(int quietMs = 150, int minMs = 0)
        {
            var until = DateTime.UtcNow.AddMilliseconds(minMs);
            while (true)
            {
                var wait = Math.Max(quietMs, (int)(until - DateTime.UtcNow).TotalMilliseconds);
                if (!_queue.TryTake(out var action, wait))
                    return;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Error?.Invoke(ex);
                }
            }
        }
    }

    public class HostPlatformServices : IPlatformServices
    {
        private readonly UiQueue _queue;

        public HostPlatformServices(UiQueue queue)
        {
            _queue = queue;
        }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _queue.ThreadId;

        /// <summary>
        /// The theme is always Light, whatever the system setting, unlike Android's platform
        /// services, which follow the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _queue.Post(_ => action(), null);

        public Ticker CreateTicker() => new HostTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>
        /// Android's sizes.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 14;
                default: return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Console.WriteLine("open " + uri);

        public void QuitApplication() => Console.WriteLine("quit application");

        /// <summary>
        /// Every native control measures 100 by 40 here regardless of the constraints, where
        /// Android asks the native view to measure itself.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        /// <summary>
        /// The callback runs on the UI queue and the timer goes on while it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _queue.Post(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>
    /// No frames are drawn, so every animation jumps to its end.
    /// </summary>
    public class HostTicker : Ticker
    {
        public override bool SystemEnabled => false;

        /// <summary>
        /// Starting the ticker finishes at once, so animations end without intermediate frames,
        /// unlike Android's ticker, which steps once per frame.
        /// </summary>
        protected override void EnableTimer() => SendFinish();

        protected override void DisableTimer()
        {
        }
    }

    public class HostDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen at scale 3, where Android reads the display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    public class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
