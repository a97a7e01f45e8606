/*
 * Guard that rejects null, empty and whitespace-only strings alike with
 * ArgumentOutOfRangeException, so callers need no separate null check.
 */
using System;

namespace Shared.Extensions
{
    public static class StringExtensions
    {
        public static void ThrowIfParameterIsNullOrWhiteSpace(this string parameter, string parameterName)
        {
            if (string.IsNullOrWhiteSpace(parameter))
            {
                throw new ArgumentOutOfRangeException(parameterName, "Cannot be null or whitespace.");
            }
        }
    }
}
