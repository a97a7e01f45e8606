// Stand-in for the Android host: what the device does around the app. It launches the app's main
// activity on a main thread, lets a user touch the screen and answer dialogs, opens addresses, and
// tells what appears.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace AndroidHost
{
    public static class Host
    {
        private static readonly List<Dialog> OpenDialogs = new List<Dialog>();

        /// <summary>Every address the app handed to the platform to open, in order.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        /// <summary>The app's data folder: BOOKTAND_DATA_DIR, else BookTand in the user's local application data.</summary>
        public static string DataDirectory => Environment.GetEnvironmentVariable("BOOKTAND_DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BookTand");

        /// <summary>The main thread of the launched app.</summary>
        public static Looper MainLooper { get; private set; }

        /// <summary>The launched activity.</summary>
        public static Android.App.Activity Activity { get; private set; }

        /// <summary>The dialogs open now, oldest first.</summary>
        public static IReadOnlyList<Dialog> Dialogs
        {
            get
            {
                lock (OpenDialogs)
                {
                    return OpenDialogs.ToList();
                }
            }
        }

        public static event Action<Page> PageAppeared;

        public static event Action<Dialog> DialogOpened;

        /// <summary>An exception the app let out on its main thread, after AppDomain.UnhandledException was raised for it.</summary>
        public static event Action<Exception> Crashed;

        public static void OpenUri(Uri uri)
        {
            lock (OpenedUris)
            {
                OpenedUris.Add(uri);
            }

            Console.WriteLine("[host] open " + uri);
        }

        /// <summary>
        /// Launches the app as Android does from its icon: a new main thread, on it the activity marked
        /// MainLauncher is created and gets OnCreate, OnStart and OnResume. An app launched before is ended first.
        /// </summary>
        public static Android.App.Activity Launch(Assembly app)
        {
            var activityType = app.GetTypes().Single(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            Stop();
            // As on Android, the app's documents folder is its private files folder.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateDirectory(Path.Combine(DataDirectory, "files")).FullName);
            MainLooper = new Looper("main");
            MainLooper.UnhandledException += OnUnhandledException;
            MainLooper.WaitingForUser = () => Dialogs.Count > 0;
            Android.App.Application.Context = new Android.App.Application(app);
            MainLooper.Send(() =>
            {
                Activity = (Android.App.Activity)Activator.CreateInstance(activityType);
                Activity.PerformCreate(null);
                Activity.PerformStart();
                Activity.PerformResume();
            });
            return Activity;
        }

        /// <summary>Ends the app: its main thread stops and its open dialogs go.</summary>
        public static void Stop()
        {
            MainLooper?.Quit();
            lock (OpenDialogs)
            {
                OpenDialogs.Clear();
            }
        }

        /// <summary>A touch on the screen: the activity dispatches it, and the view under it does what is given.</summary>
        public static void Touch(Action view)
        {
            MainLooper.Send(() => Activity.DispatchTouchEvent(new Android.Views.MotionEvent(view)));
        }

        /// <summary>The user leaves the app (home button): pause, stop.</summary>
        public static void SendToBackground()
        {
            MainLooper.Send(() =>
            {
                Activity.PerformPause();
                Activity.PerformStop();
            });
        }

        /// <summary>The user comes back to the app: restart, start, resume.</summary>
        public static void BringToForeground()
        {
            MainLooper.Send(() =>
            {
                Activity.PerformRestart();
                Activity.PerformStart();
                Activity.PerformResume();
            });
        }

        /// <summary>Waits until the main thread is idle (see Looper.WaitIdle); throws when it is not within the timeout.</summary>
        public static void WaitIdle(TimeSpan? timeout = null)
        {
            if (!MainLooper.WaitIdle(timeout ?? TimeSpan.FromSeconds(30)))
            {
                throw new TimeoutException("The app's main thread did not go idle.");
            }
        }

        internal static void Open(Dialog dialog)
        {
            lock (OpenDialogs)
            {
                OpenDialogs.Add(dialog);
            }

            DialogOpened?.Invoke(dialog);
        }

        internal static void Close(Dialog dialog)
        {
            lock (OpenDialogs)
            {
                OpenDialogs.Remove(dialog);
            }
        }

        internal static void RaisePageAppeared(Page page) => PageAppeared?.Invoke(page);

        /// <summary>As on Android, an exception out of the main loop raises AppDomain.UnhandledException.</summary>
        private static void OnUnhandledException(Exception exception)
        {
#if NET
            try
            {
                System.Runtime.ExceptionServices.ExceptionHandling.RaiseAppDomainUnhandledExceptionEvent(exception);
            }
            catch (Exception inHandler)
            {
                exception = new AggregateException(exception, inHandler);
            }
#endif
            Crashed?.Invoke(exception);
        }
    }

    /// <summary>An alert or action sheet the app shows; it stays open until a button is pressed.</summary>
    public sealed class Dialog
    {
        private readonly Action<string> answer;

        internal Dialog(Page page, string title, string message, IReadOnlyList<string> buttons, Action<string> answer)
        {
            Page = page;
            Title = title;
            Message = message;
            Buttons = buttons;
            this.answer = answer;
        }

        public Page Page { get; }

        public string Title { get; }

        public string Message { get; }

        /// <summary>An alert's accept and cancel buttons; an action sheet's buttons, destruction and cancel.</summary>
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>Presses the button with that text; the app gets the answer on its main thread.</summary>
        public void Answer(string button)
        {
            if (!Buttons.Contains(button))
            {
                throw new ArgumentException("The dialog has no button \"" + button + "\": " + this);
            }

            Host.Close(this);
            Host.MainLooper.Post(() => answer(button));
        }

        public override string ToString() => Title + ": " + Message + " [" + string.Join(" | ", Buttons) + "]";
    }
}
