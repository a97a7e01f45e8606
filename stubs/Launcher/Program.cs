// Stand-in for Android's launcher: starts the app's main activity on the Android host stand-in, as a tap
// on its icon does, then prints each page that appears and each dialog until stopped (Ctrl+C). A dialog's
// button is pressed by typing its number.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using AndroidHost;

namespace Launcher
{
    public static class Program
    {
        private const string AppPackage = "Presentation.Forms.Droid";

        public static void Main()
        {
            Host.PageAppeared += page => Console.WriteLine("[page] " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? string.Empty : " \"" + page.Title + "\""));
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
            stopped.Wait();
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
    }
}
