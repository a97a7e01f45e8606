/*
 * Exception type that just passes its message to the base Exception.
 */
using System;

namespace Shared.Exceptions
{
    public class AppVersionException : Exception
    {
        public AppVersionException(string message)
            : base(message)
        {
        }
    }
}
