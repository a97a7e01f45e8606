/*
 * Contract for temp files keyed by file name: creating one from a stream returns a string, and
 * files can be checked, opened, sized and deleted, as can the whole temp directory.
 */
using System.IO;

namespace Presentation.Forms.DependencyServices
{
	public interface IFileStorageService
	{
		void DeleteTempFileDirectory();
		string CreateTempFile(string filename, Stream stream);
		bool TempFileExists(string filename);
		string GetTempFilePath(string filename);
		Stream GetTempFileStream(string filename);
		void DeleteFile(string path);
		long GetFileSize(string fileName);
	}
}
