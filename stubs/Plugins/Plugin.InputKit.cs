// Stand-in for the Plugin.InputKit package's Android setup. The app uses none of its controls, so
// there is nothing to set up.
namespace Plugin.InputKit.Platforms.Droid
{
    public static class Config
    {
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
        }
    }
}
