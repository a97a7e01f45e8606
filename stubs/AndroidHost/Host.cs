// Stand-in for the Android host: what the device does with addresses handed to it.
using System;
using System.Collections.Generic;

namespace AndroidHost
{
    public static class Host
    {
        /// <summary>Every address the app handed to the platform to open, in order.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        public static void OpenUri(Uri uri)
        {
            lock (OpenedUris)
            {
                OpenedUris.Add(uri);
            }

            Console.WriteLine("[host] open " + uri);
        }
    }
}
