// Stand-in for the Android host: what the device does around the app. It launches the app's main
// activity on a main thread, lets a user touch the screen and answer dialogs, opens addresses, and
// tells what appears.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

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

        /// <summary>The page on screen: the top modal page or the main page, inside navigation, tabbed and flyout pages. Read it on the main thread.</summary>
        public static Page CurrentPage
        {
            get
            {
                var application = Xamarin.Forms.Application.Current;
                var page = application?.NavigationProxy.ModalStack.LastOrDefault() ?? application?.MainPage;
                while (page is IPageContainer<Page> || page is FlyoutPage)
                {
                    page = page is FlyoutPage flyoutPage ? flyoutPage.Detail : ((IPageContainer<Page>)page).CurrentPage;
                }

                return page;
            }
        }

        /// <summary>
        /// Draws the page as the device does (see FormsPlatform.Draw), so that its renderers show what the
        /// screen shows. Call it on the main thread.
        /// </summary>
        public static void Draw(Page page) => FormsPlatform.Draw(page);

        /// <summary>The text the label's renderer shows, since its page was last drawn.</summary>
        public static string Shown(Label label) => FormsPlatform.Shown(label);

        /// <summary>The rows the list shows, in order: each a cell, and with grouping each group's header cell before its rows.</summary>
        public static IEnumerable<(Cell Cell, bool IsGroupHeader)> Rows(ListView list)
        {
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            return list.IsGroupingEnabled
                ? Enumerable.Range(0, rows.Count).SelectMany(g => new[] { (rows.GetGroup(g).HeaderContent, true) }.Concat(rows.GetGroup(g).Select(cell => (cell, false))))
                : rows.Select(cell => (cell, false));
        }

        /// <summary>Touches the text field and types the text into it.</summary>
        public static void Type(InputView field, string text)
        {
            Touch(() => ((IElementController)field).SetValueFromRenderer(InputView.TextProperty, text));
        }

        /// <summary>Opens the picker and picks the item at that index.</summary>
        public static void Pick(Picker picker, int index)
        {
            Touch(() => ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index));
        }

        public static void Pick(DatePicker picker, DateTime date)
        {
            Touch(() => ((IElementController)picker).SetValueFromRenderer(DatePicker.DateProperty, date));
        }

        public static void Toggle(Switch toggle)
        {
            Touch(() => ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled));
        }

        public static void Check(CheckBox box)
        {
            Touch(() => ((IElementController)box).SetValueFromRenderer(CheckBox.IsCheckedProperty, !box.IsChecked));
        }

        /// <summary>A tap on an enabled button clicks it; a disabled one does nothing.</summary>
        public static void Tap(Button button)
        {
            Touch(() =>
            {
                if (button.IsEnabled)
                {
                    var controller = (IButtonController)button;
                    controller.SendPressed();
                    controller.SendReleased();
                    controller.SendClicked();
                }
            });
        }

        public static void Tap(ToolbarItem item)
        {
            Touch(() => ((IMenuItemController)item).Activate());
        }

        /// <summary>A tap on a view with tap gestures, such as a label used as a link.</summary>
        public static void Tap(View view)
        {
            Touch(() =>
            {
                foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                {
                    gesture.SendTapped(view);
                }
            });
        }

        /// <summary>Taps the row of the list that shows the item.</summary>
        public static void TapRow(ListView list, object item)
        {
            Touch(() =>
            {
                var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                if (list.IsGroupingEnabled)
                {
                    var (group, index) = rows.GetGroupAndIndexOfItem(item);
                    list.NotifyRowTapped(group, index, rows.GetGroup(group)[index]);
                }
                else
                {
                    var index = rows.GetGlobalIndexOfItem(item);
                    list.NotifyRowTapped(index, rows[index]);
                }
            });
        }

        /// <summary>The navigation bar's back arrow: pops the page on top of the innermost navigation page that has one below it. False when there is no back arrow.</summary>
        public static bool Back()
        {
            var navigation = MainLooper.Invoke(() =>
            {
                var application = Xamarin.Forms.Application.Current;
                NavigationPage found = null;
                for (Page page = application.MainPage; page != null; page = (page as FlyoutPage)?.Detail ?? (page as IPageContainer<Page>)?.CurrentPage)
                {
                    if (page is NavigationPage navigationPage && navigationPage.StackDepth > 1)
                    {
                        found = navigationPage;
                    }
                }

                return found;
            });
            if (navigation != null)
            {
                Touch(() => navigation.PopAsync());
            }

            return navigation != null;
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
