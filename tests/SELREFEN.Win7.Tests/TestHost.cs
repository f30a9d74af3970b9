using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml.Serialization;
using SELREFEN.Win7.Models.Location;
using SELREFEN.Win7.Models.Messages;
using SELREFEN.Win7.Models.Settings;
using SELREFEN.Win7.Models.Weather;
using SELREFEN.Win7.Services;
using SELREFEN.Win7.Services.Messaging;
using Xunit;

// The services share static state (AppServices, the messenger, the cache), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: SELREFEN.Win7.Tests.OnTestHost]

namespace SELREFEN.Win7.Tests
{
    /// <summary>
    /// The program's UI thread for the tests: a thread that pumps a dispatcher, captured by
    /// DispatcherHelper, so messenger handlers and DispatcherTimers run as they do in the program.
    /// </summary>
    public static class TestHost
    {
        public static readonly Dispatcher Dispatcher;

        /// <summary>
        /// The last exception a handler threw on the UI thread, which would end the program.
        /// </summary>
        public static Exception UiError;

        /// <summary>
        /// The weather data server address the tests set: a closed local port, so what a test does
        /// not Serve fails at once, as when offline. Locale is what the providers put in their URLs.
        /// </summary>
        public const string Ds2 = "http://127.0.0.1:9/";
        public static readonly string Locale = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        static TestHost()
        {
            var ready = new ManualResetEvent(false);
            Dispatcher dispatcher = null;
            var thread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                DispatcherHelper.Init();
                ready.Set();
                // An exception on the UI thread fails the running test (see OnTestHost) and the
                // thread goes on pumping for the next one.
                while (true)
                {
                    try
                    {
                        // Once an exception has escaped Mono's Dispatcher.Run, every later Run
                        // throws at once; a new frame goes on pumping.
                        Dispatcher.PushFrame(new DispatcherFrame());
                    }
                    catch (Exception e)
                    {
                        UiError = e;
                    }
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            Dispatcher = dispatcher;
            // Settings saved by an earlier run beside the test host are not this run's.
            IsolatedStorageHelper.DeleteStore();

            // The program reads its version from the entry assembly, which the test runner leaves
            // unset; running this assembly's empty Main makes it the entry assembly (1.0.0).
            AppDomain.CurrentDomain.ExecuteAssembly(typeof(TestHost).Assembly.Location);
            // The program builds its services on the UI thread, which then owns their timers. Their
            // tray icon makes WinForms the thread's synchronization context, whose queue nothing
            // pumps here; the program's awaits on the UI thread resume on the dispatcher instead.
            OnUi(() =>
            {
                RuntimeHelpers.RunClassConstructor(typeof(AppServices).TypeHandle);
                SynchronizationContext.SetSynchronizationContext(new UiContext());
            });
        }

        /// <summary>
        /// Posts to the UI dispatcher through the one overload Mono implements (its
        /// DispatcherSynchronizationContext throws).
        /// </summary>
        private sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => d(state)));
            }
        }

        public static void Main()
        {
        }

        /// <summary>
        /// The server settings as the first start of SettingsService leaves them (its fetch fails
        /// here, so they are the defaults), pointed at the Ds2 address.
        /// </summary>
        public static ServerSettings Settings()
        {
            if (AppServices.Settings.LocalSettings == null)
                WaitFor<SettingsInitialized>(() => OnUi(AppServices.Settings.Start));
            var server = AppServices.Settings.ServerSettings;
            server.DS2ServerAddress = Ds2;
            server.DS2ApiKey = "k";
            // The expected values of the tests are in the data server's English units.
            AppServices.Settings.LocalSettings.Units = UnitSystem.English;
            return server;
        }

        /// <summary>
        /// Restarts the settings service, which reads the saved local settings again.
        /// </summary>
        public static AppSettings Restart()
        {
            WaitFor<SettingsInitialized>(() => OnUi(() =>
            {
                AppServices.Settings.Stop();
                AppServices.Settings.Start();
            }));
            return AppServices.Settings.LocalSettings;
        }

        /// <summary>
        /// Starts the services on the UI thread; disposing the result stops them there.
        /// </summary>
        public static IDisposable Run(params IAppService[] services)
        {
            OnUi(() => Array.ForEach(services, s => s.Start()));
            return new Stopper(() => OnUi(() => Array.ForEach(services, s => s.Stop())));
        }

        private sealed class Stopper : IDisposable
        {
            private readonly Action stop;
            public Stopper(Action stop) { this.stop = stop; }
            public void Dispose() { stop(); }
        }

        /// <summary>
        /// Makes loc the viewing location, as the location service does, and waits until its
        /// receivers have it.
        /// </summary>
        public static void View(Location loc)
        {
            WaitFor<ViewLocationUpdated>(() => AppServices.Locations.CurrentViewLocation = loc, m => m.CurrentViewLocation == loc);
        }

        /// <summary>
        /// Listens from now on for the next message of type T that match accepts.
        /// </summary>
        public static Task<T> Next<T>(Func<T, bool> match = null) where T : MessageBase
        {
            var result = new TaskCompletionSource<T>();
            Action<T> handler = null;
            handler = m =>
            {
                if (match == null || match(m))
                {
                    Messenger.UnRegister(handler);
                    result.TrySetResult(m);
                }
            };
            OnUi(() => Messenger.Register(handler));
            return result.Task;
        }

        public static T Get<T>(Task<T> task)
        {
            Assert.True(task.Wait(TimeSpan.FromSeconds(20)), "no " + typeof(T).Name + " arrived");
            return task.Result;
        }

        /// <summary>
        /// Waits until condition holds.
        /// </summary>
        public static void Until(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "the condition was not met in time");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// A file as the program saved it in DiskStorage beside the executable.
        /// </summary>
        public static T Stored<T>(string name)
        {
            var path = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), DiskStorageHelper.DiskStorageFolder, name);
            using (var stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public static Location Loc(string key, string city = "Atlanta")
        {
            return new Location { Key = key, Name = city, City = city, State = "GA", CountryCode = "US" };
        }

        /// <summary>
        /// Runs an action on the UI thread and waits for it.
        /// </summary>
        public static void OnUi(Action action)
        {
            // Mono's Dispatcher.Invoke from another thread does not return, so this posts and waits.
            Exception error = null;
            var done = new ManualResetEvent(false);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                done.Set();
            }));
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)), "the UI thread did not run the action");
            if (error != null)
                throw new Exception("On the UI thread: " + error.Message, error);
        }

        /// <summary>
        /// Runs trigger, then waits for the first message of type T that match accepts.
        /// </summary>
        public static T WaitFor<T>(Action trigger, Func<T, bool> match = null, int seconds = 20) where T : MessageBase
        {
            T received = null;
            var done = new ManualResetEvent(false);
            Action<T> handler = m =>
            {
                if (received == null && (match == null || match(m)))
                {
                    received = m;
                    done.Set();
                }
            };
            OnUi(() => Messenger.Register(handler));
            try
            {
                trigger();
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(seconds)), "no " + typeof(T).Name + " message arrived");
                return received;
            }
            finally
            {
                OnUi(() => Messenger.UnRegister(handler));
            }
        }

        /// <summary>
        /// Collects every message of type T sent while trigger runs and for the given time after.
        /// </summary>
        public static List<T> Collect<T>(Action trigger, int milliseconds) where T : MessageBase
        {
            var list = new List<T>();
            Action<T> handler = m => { lock (list) list.Add(m); };
            OnUi(() => Messenger.Register(handler));
            try
            {
                trigger();
                Thread.Sleep(milliseconds);
                OnUi(() => { });
                lock (list) return new List<T>(list);
            }
            finally
            {
                OnUi(() => Messenger.UnRegister(handler));
            }
        }

        /// <summary>
        /// Puts a response in the providers' cache under the URL they build, as a download would.
        /// </summary>
        public static void Serve(string url, string body)
        {
            CacheUtil.WriteCache(new Uri(url).AbsoluteUri, body, TimeSpan.FromMinutes(15));
        }
    }

    /// <summary>
    /// Starts the test host before every test, so no test touches the services first.
    /// </summary>
    public class OnTestHostAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest)
        {
            RuntimeHelpers.RunClassConstructor(typeof(TestHost).TypeHandle);
        }

        public override void After(MethodInfo methodUnderTest)
        {
            var error = Interlocked.Exchange(ref TestHost.UiError, null);
            if (error != null)
                throw new Exception("On the UI thread: " + error.Message, error);
        }
    }

    /// <summary>
    /// An HTTP server on a loopback port for the code paths that post or download files, which do
    /// not read the cache. Responses are looked up by path; every request is recorded.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Responses = new Dictionary<string, byte[]>();
        public readonly List<string> Requests = new List<string>();
        public readonly string Root;

        public LoopbackServer()
        {
            // A port the system has just handed out is free.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Root = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Root);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                listener.BeginGetContext(OnRequest, null);
            }
            catch
            {
                return;
            }
            lock (Requests) Requests.Add(context.Request.Url.PathAndQuery);
            byte[] body;
            lock (Responses) Responses.TryGetValue(context.Request.Url.AbsolutePath, out body);
            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null)
                context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
