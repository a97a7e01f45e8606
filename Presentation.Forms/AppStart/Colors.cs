/*
 * Shared color values: hex strings for the background, text and loading spinner, and integer red,
 * green and blue components for the iOS navigation color.
 */
namespace Presentation.Forms.AppStart
{
    public static class Colors
    {
        public static string Background = "#33302E";
        public static string Text = "#33302E";
        public static string LoadingSpinner = "#33302E";

        public struct NavigationColorIOS
        {
            public static int Red = 51;
            public static int Green = 48;
            public static int Blue = 46;
        }
    }
}
