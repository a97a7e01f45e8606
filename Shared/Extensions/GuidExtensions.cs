/*
 * Guard extension that rejects Guid.Empty with ArgumentOutOfRangeException naming the parameter,
 * since a Guid value can never be null.
 */
using System;

namespace Shared.Extensions
{
    public static class GuidExtensions
    {
        public static void ThrowIfParameterIsEmpty(this Guid parameter, string parameterName)
        {
            if (parameter == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException(parameterName, "Cannot be Guid.Empty.");
            }
        }
    }
}
