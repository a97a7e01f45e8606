/*
 * Contract for serializing objects to strings and deserializing from a string or a stream, with a
 * DataFormat name.
 */
using System.IO;

namespace Presentation.Forms.Serialization
{
	public interface IStringSerializer
	{
		string DataFormat { get; }
		TOutput Deserialize<TOutput>(Stream stream);
		TOutput Deserialize<TOutput>(string value);
		string Serialize(object value);
	}
}
