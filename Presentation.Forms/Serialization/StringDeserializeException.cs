/*
 * An exception type that the JSON serializer throws to wrap JSON syntax errors raised while
 * reading input.
 */
using System;

namespace Presentation.Forms.Serialization
{
    public class StringDeserializeException : Exception
    {
        public StringDeserializeException()
        {
        }

        public StringDeserializeException(string message) 
            : base(message)
        {
        }

        public StringDeserializeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
