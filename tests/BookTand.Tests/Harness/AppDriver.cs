using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidHost;
using Server;
using Xamarin.Forms;

namespace BookTand.Tests.Harness
{
    /// <summary>
    /// Starts the server stand-in on a free 127.0.0.1 port and launches the app through MainActivity on the
    /// Android host stand-in, with a fresh data folder; then acts as a user on the pages the app shows.
    /// Every action waits until the app's main thread is idle again.
    /// </summary>
    public sealed partial class AppDriver : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        private readonly List<Dialog> shownDialogs = new List<Dialog>();
        private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "booktand-" + Guid.NewGuid().ToString("N"));

        private AppDriver()
        {
            Server = StubServer.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("SETTINGS_HOST_URL", Server.BaseUrl);
            Environment.SetEnvironmentVariable("BOOKTAND_DATA_DIR", dataDirectory);
            Host.DialogOpened += OnDialogOpened;
            try
            {
                Host.Launch(typeof(Presentation.Forms.Droid.MainActivity).Assembly);
                Host.WaitIdle(Timeout);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public StubServerHandle Server { get; }

        /// <summary>Every dialog the app opened, answered or not, oldest first.</summary>
        public IReadOnlyList<Dialog> ShownDialogs
        {
            get
            {
                lock (shownDialogs)
                {
                    return shownDialogs.ToList();
                }
            }
        }

        /// <summary>The page the user sees: the top modal page or the main page, inside navigation, tabbed and flyout pages.</summary>
        public Page CurrentPage => OnMainThread(() => Host.CurrentPage);

        public static AppDriver Start() => new AppDriver();

        public T OnMainThread<T>(Func<T> function) => Host.MainLooper.Invoke(function);

        /// <summary>Waits until the main thread is idle and the condition, checked on it, holds.</summary>
        public void WaitUntil(Func<bool> condition, string what)
        {
            var end = DateTime.UtcNow + Timeout;
            while (true)
            {
                Host.WaitIdle(Timeout);
                if (OnMainThread(condition))
                {
                    return;
                }

                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("Waited in vain for " + what + "; the page is " + CurrentPage?.GetType().Name + ", open dialogs: " + string.Join("; ", Host.Dialogs) + ".");
                }

                Thread.Sleep(20);
            }
        }

        public T WaitForPage<T>() where T : Page
        {
            WaitUntil(() => CurrentPage is T, typeof(T).Name);
            return (T)CurrentPage;
        }

        /// <summary>The oldest open dialog, once there is one.</summary>
        public Dialog WaitForDialog()
        {
            WaitUntil(() => Host.Dialogs.Count > 0, "a dialog");
            return Host.Dialogs[0];
        }

        /// <summary>Presses a button of the oldest open dialog.</summary>
        public void Answer(string button)
        {
            WaitForDialog().Answer(button);
            Host.WaitIdle(Timeout);
        }

        /// <summary>The view of that x:Name on the current page.</summary>
        public T Find<T>(string name) where T : Element
        {
            return OnMainThread(() => CurrentPage.FindByName<T>(name)) ?? throw new InvalidOperationException("No " + typeof(T).Name + " named " + name + " on " + CurrentPage.GetType().Name + ".");
        }

        /// <summary>The first view of that type (and match) in the current page's visual tree.</summary>
        public T Find<T>(Func<T, bool> match = null) where T : Element
        {
            return OnMainThread(() => CurrentPage.Descendants().OfType<T>().FirstOrDefault(match ?? (e => true)))
                ?? throw new InvalidOperationException("No such " + typeof(T).Name + " on " + CurrentPage.GetType().Name + ".");
        }

        public Button FindButton(string text) => Find<Button>(b => b.Text == text);

        public void Type(InputView field, string text) => Touch(() => Host.Type(field, text));

        /// <summary>Opens the picker and picks the item shown with that text.</summary>
        public void Pick(Picker picker, string itemText)
        {
            var index = OnMainThread(() => picker.Items.IndexOf(itemText));
            if (index < 0)
            {
                throw new ArgumentException("The picker has no item " + itemText + ": " + string.Join(", ", OnMainThread(() => picker.Items.ToList())));
            }

            Touch(() => Host.Pick(picker, index));
        }

        public void Pick(DatePicker picker, DateTime date) => Touch(() => Host.Pick(picker, date));

        public void Toggle(Switch toggle) => Touch(() => Host.Toggle(toggle));

        public void Check(CheckBox box) => Touch(() => Host.Check(box));

        public void Tap(Button button) => Touch(() => Host.Tap(button));

        public void Tap(ToolbarItem item) => Touch(() => Host.Tap(item));

        public void Tap(View view) => Touch(() => Host.Tap(view));

        public void TapRow(ListView list, object item) => Touch(() => Host.TapRow(list, item));

        /// <summary>The items the list shows, groups flattened; none while it has no items source yet.</summary>
        public IReadOnlyList<object> Rows(ListView list)
        {
            return OnMainThread(() => ((list.IsGroupingEnabled
                ? list.ItemsSource?.Cast<IEnumerable>().SelectMany(g => g.Cast<object>())
                : list.ItemsSource?.Cast<object>()) ?? Enumerable.Empty<object>()).ToList());
        }

        public void Dispose()
        {
            Host.DialogOpened -= OnDialogOpened;
            Host.Stop();
            Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("SETTINGS_HOST_URL", null);
            Environment.SetEnvironmentVariable("BOOKTAND_DATA_DIR", null);
            if (Directory.Exists(dataDirectory))
            {
                Directory.Delete(dataDirectory, true);
            }
        }

        /// <summary>The user's touch, through the Android host; then the app settles.</summary>
        private static void Touch(Action touch)
        {
            touch();
            Host.WaitIdle(Timeout);
        }

        private void OnDialogOpened(Dialog dialog)
        {
            lock (shownDialogs)
            {
                shownDialogs.Add(dialog);
            }
        }
    }
}
