using AndroidHost;

namespace BookTand.Tests.Harness
{
    public sealed partial class AppDriver
    {
        /// <summary>Ends the app and launches it again, as from its icon, with the same data folder and server.</summary>
        public void Restart()
        {
            Host.Launch(typeof(Presentation.Forms.Droid.MainActivity).Assembly);
            Host.WaitIdle(Timeout);
        }
    }
}
