/*
 * Converts objects to and from JSON text with Newtonsoft.Json. It can read either a whole string
 * or a stream. JSON syntax errors are rethrown as StringDeserializeException, and the original
 * error is kept as the inner exception. Other Newtonsoft exceptions, such as type-mapping
 * failures, are not caught and reach the caller unchanged.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Presentation.Forms.Serialization
{
    public class JsonStringSerializer : IStringSerializer
    {
        public string DataFormat
        {
            get { return "json"; }
        }

        /// <summary>
        /// A single JsonSerializer with default settings, created once and used only by the stream
        /// overload.
        /// </summary>
        private JsonSerializer Serializer { get; }


        public JsonStringSerializer()
        {
            this.Serializer = new JsonSerializer();
        }

        public TOutput Deserialize<TOutput>(Stream stream)
        {
            // Disposing the StreamReader also closes the caller's stream, so the stream cannot be
            // read again after this call.
            using (var sr = new StreamReader(stream))
            {
                try
                {
                    // The serializer returns object, so the result is cast to TOutput. A JSON
                    // value of the wrong shape fails here rather than in the caller.
                    return (TOutput)Serializer.Deserialize(sr, typeof(TOutput));
                }
                catch (JsonReaderException exception)
                {
                    throw CreateDeserializeException(exception);
                }
            }
        }

        public TOutput Deserialize<TOutput>(string serializedObject)
        {
            try
            {
                // This overload uses JsonConvert's default settings rather than the Serializer
                // property, so settings added to one overload do not reach the other.
                return JsonConvert.DeserializeObject<TOutput>(serializedObject);
            }
            catch (JsonReaderException exception)
            {
                throw CreateDeserializeException(exception);
            }
        }

        public string Serialize(object serializableObject)
        {
            return JsonConvert.SerializeObject(serializableObject);
        }

        private StringDeserializeException CreateDeserializeException(Exception innerException)
        {
            return new StringDeserializeException("Couldn't deserialize string, see inner exception for further info.", innerException);
        }

    }
}
