// Stand-in for the Plugin.CurrentActivity package: remembers the activity in front.
namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation
    {
        public Android.App.Activity Activity { get; set; }
    }
}
