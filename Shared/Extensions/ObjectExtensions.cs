/*
 * Null guards for any object: one throws ArgumentNullException for parameters, the other throws
 * NullReferenceException with a built message for other objects.
 */
using System;

namespace Shared.Extensions
{
    public static class ObjectExtensions
    {
        public static void ThrowIfParameterIsNull(this object parameter, string parameterName)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void ThrowIfObjectIsNull(this object obj, string objectName, string message = null)
        {
            if (obj == null)
            {
                string extra = string.Empty;

                if (!string.IsNullOrWhiteSpace(message))
                {
                    // The leading space separates the optional text, e.g. "Order is null. Not
                    // loaded"; blank messages are dropped.
                    extra = " " + message;
                }

                throw new NullReferenceException(objectName + " is null." + extra);
            }
        }
    }
}
