// Stand-in for Xamarin.Essentials, only Launcher.OpenAsync(Uri). The 1.8.1 netstandard build that NuGet
// serves is a reference assembly that throws on every device call, and its Android build needs
// Mono.Android; so the address is handed to the Android host stand-in, which records it.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            AndroidHost.Host.OpenUri(uri);
            return Task.CompletedTask;
        }
    }
}
