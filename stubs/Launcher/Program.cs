// Stand-in for Android's launcher and screen: starts the app's main activity on the Android host
// stand-in, as a tap on its icon does, then prints each page that appears, what the page on screen
// shows whenever that changes, and each dialog, until stopped (Ctrl+C). A dialog's button is pressed
// by typing its number.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using AndroidHost;
using Xamarin.Forms;

namespace Launcher
{
    public static class Program
    {
        private const string AppPackage = "Presentation.Forms.Droid";

        public static void Main()
        {
            Host.PageAppeared += page =>
            {
                if (!(page is IPageContainer<Page>) && !(page is FlyoutPage))
                {
                    Console.WriteLine("[page] " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? string.Empty : " \"" + page.Title + "\""));
                }
            };
            Host.DialogOpened += dialog => Console.WriteLine("[alert] " + dialog.Title + ": " + dialog.Message + "  "
                + string.Join("  ", dialog.Buttons.Select((button, i) => (i + 1) + ") " + button)));
            Host.Crashed += exception => Console.WriteLine("[crash] " + exception);

            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };

            Host.Launch(Assembly.Load(AppPackage));
            new Thread(PressButtons) { IsBackground = true }.Start();
            var shown = string.Empty;
            while (!stopped.Wait(300))
            {
                if (Host.MainLooper.WaitIdle(TimeSpan.Zero))
                {
                    var screen = Host.MainLooper.Invoke(Screen);
                    if (screen != shown)
                    {
                        shown = screen;
                        Console.Write(screen);
                    }
                }
            }

            Host.Stop();
        }

        /// <summary>A number typed while a dialog is open presses that button of the oldest dialog.</summary>
        private static void PressButtons()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var dialog = Host.Dialogs.FirstOrDefault();
                if (dialog != null && int.TryParse(line, out var number) && number >= 1 && number <= dialog.Buttons.Count)
                {
                    dialog.Answer(dialog.Buttons[number - 1]);
                }
            }
        }

        /// <summary>The texts of the visible views of the page on screen, one view a line.</summary>
        private static string Screen()
        {
            var application = Xamarin.Forms.Application.Current;
            var page = application?.NavigationProxy.ModalStack.LastOrDefault() ?? application?.MainPage;
            while (page is NavigationPage || page is TabbedPage || page is FlyoutPage)
            {
                page = (page as NavigationPage)?.CurrentPage ?? (page as TabbedPage)?.CurrentPage ?? ((FlyoutPage)page).Detail;
            }

            if (page == null)
            {
                return string.Empty;
            }

            var lines = new List<string> { "[screen] " + page.GetType().Name + " " + page.Title };
            lines.AddRange(page.ToolbarItems.Select(item => "  [" + item.Text + "]"));
            foreach (var view in InScreenOrder(page).OfType<View>().Where(IsVisible))
            {
                switch (view)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text):
                        lines.Add("  " + label.Text);
                        break;
                    case Button button:
                        lines.Add("  [" + button.Text + "]" + (button.IsEnabled ? string.Empty : " (disabled)"));
                        break;
                    case Entry entry:
                        lines.Add("  " + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text));
                        break;
                    case Picker picker:
                        lines.Add("  " + picker.Title + ": " + (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : string.Empty) + " (" + string.Join(", ", picker.Items) + ")");
                        break;
                    case ListView list:
                        lines.AddRange(((ITemplatedItemsView<Cell>)list).TemplatedItems.Select(cell => "  - " + CellText(cell)));
                        break;
                }
            }

            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }

        private static IEnumerable<Element> InScreenOrder(Element element)
        {
            return element.LogicalChildren.SelectMany(child => new[] { child }.Concat(InScreenOrder(child)));
        }

        private static string CellText(Cell cell)
        {
            return cell is TextCell textCell
                ? textCell.Text
                : string.Join(" ", (cell as ViewCell)?.View.Descendants().OfType<Label>().Select(l => l.Text) ?? Enumerable.Empty<string>());
        }

        private static bool IsVisible(View view)
        {
            for (Element element = view; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
