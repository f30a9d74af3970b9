using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;
using SELREFEN.Win7.Models.Messages;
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

        static TestHost()
        {
            var ready = new ManualResetEvent(false);
            Dispatcher dispatcher = null;
            var thread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                // The services are made here, as in the program: the tray icon they build would
                // give any other thread a WinForms context that nothing pumps.
                RuntimeHelpers.RunClassConstructor(typeof(AppServices).TypeHandle);
                // As under WPF, awaits started on the UI thread continue on it.
                SynchronizationContext.SetSynchronizationContext(new UiContext());
                DispatcherHelper.Init();
                ready.Set();
                Dispatcher.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            Dispatcher = dispatcher;
            // Settings saved by an earlier run beside the test host are not this run's.
            IsolatedStorageHelper.DeleteStore();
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
        /// Mono's DispatcherSynchronizationContext hangs here, so posts go through BeginInvoke.
        /// </summary>
        private class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => d(state)));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Dispatcher.CheckAccess())
                    d(state);
                else
                    OnUi(() => d(state));
            }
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

        /// <summary>
        /// A file of the test data folder.
        /// </summary>
        public static string Data(string name)
        {
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name));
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
            var port = new Random().Next(20000, 60000);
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
