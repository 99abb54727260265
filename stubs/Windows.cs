// Stand-in for the Silverlight application surface of the phone: the application and its resources,
// the one UI thread behind Deployment.Current.Dispatcher, MessageBox (prints its text), the
// navigation service (records where it went) and the designer flag (never in the designer here).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace System.Windows
{
    public class ResourceDictionary
    {
        private readonly Dictionary<object, object> items = new Dictionary<object, object>();

        public void Add(object key, object value)
        {
            items.Add(key, value);
        }

        /// <summary>A missing key gives null.</summary>
        public object this[object key]
        {
            get { object value; return items.TryGetValue(key, out value) ? value : null; }
        }
    }

    public class Application
    {
        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public Application()
        {
            Current = this;
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();
    }

    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The UI thread: one thread that runs posted work in order. Its SynchronizationContext posts
    /// back to it, so a BackgroundWorker started on it reports progress and completion there.
    /// </summary>
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        internal Dispatcher()
        {
            thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiContext(this));
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void BeginInvoke(Action action)
        {
            queue.Add(action);
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == thread;
        }

        /// <summary>For the host (the example and the tests): runs func on the UI thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (CheckAccess())
            {
                return func();
            }
            var result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                BeginInvoke(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        private class UiContext : SynchronizationContext
        {
            private readonly Dispatcher dispatcher;

            public UiContext(Dispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                dispatcher.BeginInvoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationService
    {
        /// <summary>Where the last navigation went.</summary>
        public Uri CurrentSource { get; private set; }

        public bool Navigate(Uri source)
        {
            CurrentSource = source;
            return true;
        }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool { get { return false; } }
    }
}
