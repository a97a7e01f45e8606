// Stand-in for Android's launcher and screen: starts the app's main activity on the Android host
// stand-in, as a tap on its icon does, then prints each page that appears, each dialog, and what the
// page on screen shows whenever that changes. It takes the user's touches and typing from its input,
// one action a line (the README lists them), and does each through the host as a finger would. It stops
// on Ctrl+C, or when its input ends and the app is idle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using AndroidHost;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Launcher
{
    public static class Program
    {
        private const string AppPackage = "Presentation.Forms.Droid";
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);
        private static readonly object Output = new object();
        private static string shown = string.Empty;

        /// <summary>True while the app starts, or an action runs and the app settles after it; the screen is printed once it has.</summary>
        private static volatile bool acting = true;

        public static void Main()
        {
            Host.PageAppeared += page =>
            {
                if (!(page is IPageContainer<Page>) && !(page is FlyoutPage))
                {
                    Print("[page] " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? string.Empty : " \"" + page.Title + "\""));
                }
            };
            Host.DialogOpened += dialog => Print("[alert] " + dialog.Title + ": " + dialog.Message + "  "
                + string.Join("  ", dialog.Buttons.Select((button, i) => (i + 1) + ") " + button)));
            Host.Crashed += exception => Print("[crash] " + exception);

            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };

            Host.Launch(Assembly.Load(AppPackage));
            new Thread(() =>
            {
                TakeActions();
                stopped.Set();
            }) { IsBackground = true }.Start();
            while (!stopped.Wait(300))
            {
                if (!acting && Host.MainLooper.WaitIdle(TimeSpan.Zero))
                {
                    ShowScreen();
                }
            }

            Host.Stop();
        }

        /// <summary>Does the actions of the input, each once the app has settled after the one before.</summary>
        private static void TakeActions()
        {
            Settle();
            ShowScreen();
            acting = false;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                acting = true;
                if (Console.IsInputRedirected)
                {
                    Print("> " + line);
                }

                try
                {
                    var said = Act(line);
                    if (said != null)
                    {
                        Print(said);
                    }
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidOperationException)
                {
                    Print(e.Message);
                }

                Settle();
                ShowScreen();
                acting = false;
            }

            acting = true;
            Settle();
            ShowScreen();
        }

        /// <summary>Does one action; gives what to tell the user, or null.</summary>
        private static string Act(string line)
        {
            var words = line.Split(new[] { ' ' }, 2);
            var rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            if (int.TryParse(line, out var button))
            {
                var dialog = Host.Dialogs.FirstOrDefault();
                if (dialog == null || button < 1 || button > dialog.Buttons.Count)
                {
                    return "No open dialog has a button " + button + ".";
                }

                dialog.Answer(dialog.Buttons[button - 1]);
                return null;
            }

            switch (words[0])
            {
                case "tap":
                    return Tap(rest);
                case "type":
                    return Numbered("text", rest, (item, text) => Host.Type((InputView)item.View, text));
                case "pick":
                    return Numbered("pick", rest, (item, text) =>
                    {
                        var picker = (Picker)item.View;
                        var items = Host.MainLooper.Invoke(() => picker.Items.ToList());
                        var index = items.FindIndex(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase));
                        index = index >= 0 ? index : items.FindIndex(i => i.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                        if (index < 0)
                        {
                            throw new ArgumentException("The picker has no item " + text + ".");
                        }

                        Host.Pick(picker, index);
                    });
                case "date":
                    // A date is typed as yyyy-MM-dd instead of being chosen on the calendar
                    // Android shows; any other form throws FormatException, which TakeActions
                    // prints as a message.
                    return Numbered("date", rest, (item, text) => Host.Pick((DatePicker)item.View, DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture)));
                case "toggle":
                    return Numbered("toggle", rest, (item, text) => Host.Toggle((Switch)item.View));
                case "check":
                    return Numbered("check", rest, (item, text) => Host.Check((CheckBox)item.View));
                case "menu":
                    return Menu(rest);
                case "back":
                    return Host.Back() ? null : "There is no back arrow on this page.";
                case "home":
                    Host.SendToBackground();
                    return null;
                case "resume":
                    Host.BringToForeground();
                    return null;
                case "scan":
                    var scanner = Host.MainLooper.Invoke(() => Host.CurrentPage as ZXingScannerPage);
                    if (scanner == null)
                    {
                        return "There is no scanner on the screen.";
                    }

                    Host.MainLooper.Send(() => scanner.Scan(rest));
                    return null;
                case "answer":
                    var dialog = Host.Dialogs.LastOrDefault(d => d.Buttons.Any(b => string.Equals(b, rest, StringComparison.OrdinalIgnoreCase)));
                    if (dialog == null)
                    {
                        return "No open dialog has a button " + rest + ".";
                    }

                    dialog.Answer(dialog.Buttons.First(b => string.Equals(b, rest, StringComparison.OrdinalIgnoreCase)));
                    return null;
                case "wait":
                    acting = false;
                    // While waiting, acting is false, so the main loop prints screen changes as
                    // they come, the way a device keeps redrawing while the user does nothing.
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                    acting = true;
                    return null;
                default:
                    return "Unknown action: " + line;
            }
        }

        /// <summary>Taps the Nth tappable view (#N), else the button, toolbar item, list row or tappable view with that text.</summary>
        private static string Tap(string text)
        {
            var items = Host.MainLooper.Invoke(() => Items(Host.CurrentPage));
            if (text.StartsWith("#", StringComparison.Ordinal) && int.TryParse(text.Substring(1), out var number))
            {
                var numbered = items.FirstOrDefault(i => i.Kind == "tap" && i.Number == number);
                if (numbered == null)
                {
                    return "There is no tappable view #" + number + " on the screen.";
                }

                Host.Tap((View)numbered.View);
                return null;
            }

            bool Contains(Item item) => item.Text?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            var found = items.FirstOrDefault(i => i.Kind == "button" && string.Equals(i.Text, text, StringComparison.OrdinalIgnoreCase))
                ?? items.FirstOrDefault(i => i.Kind == "toolbar" && (string.Equals(i.Text, text, StringComparison.OrdinalIgnoreCase) || text == IconFile(((ToolbarItem)i.View).IconImageSource)))
                ?? items.FirstOrDefault(i => i.Kind == "row" && Contains(i))
                ?? items.FirstOrDefault(i => i.Kind == "tap" && Contains(i));
            switch (found?.View)
            {
                case Button button:
                    Host.Tap(button);
                    return null;
                case ToolbarItem toolbarItem:
                    Host.Tap(toolbarItem);
                    return null;
                case Cell cell:
                    Host.TapRow(found.List, cell.BindingContext);
                    return null;
                case View view:
                    Host.Tap(view);
                    return null;
                default:
                    return "Nothing on the screen to tap shows " + text + ".";
            }
        }

        /// <summary>Does the action on the Nth view of the kind; the rest of the words are its text.</summary>
        private static string Numbered(string kind, string words, Action<Item, string> action)
        {
            var parts = words.Split(new[] { ' ' }, 2);
            var text = parts.Length > 1 ? parts[1] : string.Empty;
            if (!int.TryParse(parts[0], out var number))
            {
                return "Give the number of the " + kind + " view, as the screen shows it.";
            }

            var item = Host.MainLooper.Invoke(() => Items(Host.CurrentPage)).FirstOrDefault(i => i.Kind == kind && i.Number == number);
            if (item == null)
            {
                return "There is no " + kind + " " + number + " on the screen.";
            }

            action(item, text);
            return null;
        }

        /// <summary>Taps the entry of the main page's menu with that title; without a title, tells the entries.</summary>
        private static string Menu(string title)
        {
            var entries = Host.MainLooper.Invoke(() =>
            {
                var menu = (Xamarin.Forms.Application.Current.MainPage as FlyoutPage)?.Flyout.Descendants().OfType<ListView>().FirstOrDefault();
                return menu == null ? null : Host.Rows(menu).Select(row => new Item("row", row.Cell, CellText(row.Cell)) { List = menu }).ToList();
            });
            if (entries == null)
            {
                return "There is no menu on this page.";
            }

            var entry = entries.FirstOrDefault(e => string.Equals(e.Text, title, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                return "[menu] " + string.Join(", ", entries.Select(e => e.Text));
            }

            Host.TapRow(entry.List, ((Cell)entry.View).BindingContext);
            return null;
        }

        /// <summary>Waits until the app is idle, its page not busy unless a dialog waits, and the screen stays the same a moment.</summary>
        private static void Settle()
        {
            // Unlike a user at a device, the next input line waits here until the app settles or
            // 30 seconds pass, so no action lands while the page is busy with no dialog open or
            // while its screen text is still changing.
            var end = DateTime.UtcNow + Patience;
            string before = null;
            while (DateTime.UtcNow < end && Host.MainLooper.WaitIdle(end - DateTime.UtcNow))
            {
                var (busy, screen) = Host.MainLooper.Invoke(() => (Host.CurrentPage?.IsBusy == true && Host.Dialogs.Count == 0, Screen()));
                if (!busy && screen == before)
                {
                    return;
                }

                before = screen;
                Thread.Sleep(200);
            }
        }

        private static void ShowScreen()
        {
            lock (Output)
            {
                var screen = Host.MainLooper.Invoke(Screen);
                if (screen != shown)
                {
                    shown = screen;
                    Console.Write(screen);
                }
            }
        }

        private static void Print(string line)
        {
            lock (Output)
            {
                Console.WriteLine(line);
            }
        }

        /// <summary>What the page on screen shows, one view a line, with the numbers the actions take.</summary>
        private static string Screen()
        {
            var page = Host.CurrentPage;
            if (page == null)
            {
                return string.Empty;
            }

            var lines = new[] { "[screen] " + page.GetType().Name + " " + page.Title }.Concat(Items(page).Select(item => "  " + item.Line.Replace("\n", "\n    ")));
            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }

        /// <summary>The page's toolbar items, then its visible views in screen order (list headers and rows included), each numbered among its kind.</summary>
        private static List<Item> Items(Page page)
        {
            var items = new List<Item>();
            if (page == null)
            {
                return items;
            }

            Host.Draw(page);
            items.AddRange(page.ToolbarItems.Select(t => new Item("toolbar", t, string.IsNullOrEmpty(t.Text) ? IconFile(t.IconImageSource) : t.Text)));
            Walk(page, items);
            foreach (var kind in items.GroupBy(i => i.Kind))
            {
                var number = 1;
                foreach (var item in kind)
                {
                    item.Number = number++;
                }
            }

            return items;
        }

        private static void Walk(Element element, List<Item> items)
        {
            foreach (var child in element.LogicalChildren)
            {
                Visit(child, items);
            }
        }

        private static void Visit(Element element, List<Item> items)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            // A view with a tap gesture becomes one numbered item and its inner views are not
            // visited, so no action can name a button or entry inside it, though on a device it
            // could be touched.
            if (element is View tappable && tappable.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                items.Add(new Item("tap", tappable, TextOf(tappable)));
                return;
            }

            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(TextOf(label)))
                    {
                        items.Add(new Item("label", label, TextOf(label)));
                    }

                    break;
                case Button button:
                    items.Add(new Item("button", button, button.Text));
                    break;
                case Entry _:
                case Editor _:
                    items.Add(new Item("text", element, ((InputView)element).Text));
                    break;
                case Picker picker:
                    items.Add(new Item("pick", picker, picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : string.Empty));
                    break;
                case DatePicker datePicker:
                    items.Add(new Item("date", datePicker, datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
                    break;
                case Switch toggle:
                    items.Add(new Item("toggle", toggle, toggle.IsToggled ? "on" : "off"));
                    break;
                case CheckBox box:
                    items.Add(new Item("check", box, box.IsChecked ? "[x]" : "[ ]"));
                    break;
                case Image image:
                    items.Add(new Item("image", image, TextOf(image)));
                    break;
                case ListView list:
                    if (list.Header is View header)
                    {
                        Visit(header, items);
                    }

                    items.AddRange(Host.Rows(list).Select(row => new Item(row.IsGroupHeader ? "group" : "row", row.Cell, CellText(row.Cell)) { List = list }));
                    break;
                default:
                    Walk(element, items);
                    break;
            }
        }

        /// <summary>A label's text as its renderer shows it (icon font glyphs as "(icon)"), an image's file, else the texts of the labels inside.</summary>
        private static string TextOf(View view)
        {
            switch (view)
            {
                case Label label:
                    // Glyphs in the Unicode private-use range, which icon fonts draw, print as
                    // "(icon)" instead of as the drawn symbol.
                    return Regex.Replace(Host.Shown(label) ?? string.Empty, "[\uE000-\uF8FF]", "(icon)");
                case Image image:
                    return IconFile(image.Source);
                default:
                    return string.Join(" ", view.Descendants().OfType<Label>().Where(l => l.IsVisible).Select(TextOf).Where(t => t.Length > 0));
            }
        }

        private static string CellText(Cell cell)
        {
            var texts = cell is TextCell textCell
                ? new[] { textCell.Text, textCell.Detail }
                : new[] { (cell as ViewCell)?.View }.Concat((cell as ViewCell)?.View.Descendants() ?? Enumerable.Empty<Element>()).OfType<Label>().Where(l => l.IsVisible).Select(TextOf);
            return string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t)));
        }

        private static string IconFile(ImageSource source)
        {
            var file = (source as FileImageSource)?.File;
            return file == null ? null : Path.GetFileName(file);
        }

        /// <summary>A view on screen as the user sees it and the actions count it.</summary>
        private sealed class Item
        {
            public Item(string kind, object view, string text)
            {
                Kind = kind;
                View = view;
                Text = text;
            }

            public string Kind { get; }

            public object View { get; }

            public string Text { get; }

            public int Number { get; set; }

            /// <summary>For a row: its list.</summary>
            public ListView List { get; set; }

            public string Line
            {
                get
                {
                    if (Kind == "tap")
                    {
                        return "#" + Number + " " + Text;
                    }

                    switch (View)
                    {
                        case Button button:
                            return "[" + Text + "]" + (button.IsEnabled ? string.Empty : " (disabled)");
                        case ToolbarItem _:
                            return "[" + Text + "]";
                        case InputView input:
                            return "text " + Number + "  " + (string.IsNullOrEmpty(input.Placeholder) ? string.Empty : input.Placeholder + ": ")
                                + ((input as Entry)?.IsPassword == true ? new string('*', Text?.Length ?? 0) : Text);
                        case Picker picker:
                            return "pick " + Number + "  " + picker.Title + ": " + Text + "  (" + string.Join(", ", picker.Items) + ")";
                        case DatePicker datePicker:
                            return "date " + Number + "  " + Text + "  (" + datePicker.MinimumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                                + " to " + datePicker.MaximumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ")";
                        case Switch _:
                        case CheckBox _:
                            return Kind + " " + Number + "  " + Text;
                        case Image _:
                            return "(image " + Text + ")";
                        case Cell _:
                            return Kind == "group" ? Text + ":" : (List.IsGroupingEnabled ? "  - " : "- ") + Text;
                        default:
                            return Text;
                    }
                }
            }
        }
    }
}
