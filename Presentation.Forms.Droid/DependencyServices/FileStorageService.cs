/*
 * Implements file storage on Android around one temporary folder, "tmp/tmpFiles" beside the
 * documents folder. The folder path is rebuilt on every call, and no state is kept between calls.
 * CreateTempFile creates the folder when needed, and DeleteTempFileDirectory removes it with
 * everything inside. The temp methods take bare file names, while DeleteFile and GetFileSize take
 * full paths, such as the one CreateTempFile returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Presentation.Forms.DependencyServices;

namespace Presentation.Forms.Droid.DependencyServices
{
    public class FileStorageService : IFileStorageService
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileStorageService"/> class.
        /// </summary>
        public FileStorageService()
        {
        }

        #endregion

        #region Methods

        public void DeleteTempFileDirectory()
        {
            var tempFolderPath = GetTempFolderPath();

            if (Directory.Exists(tempFolderPath))
            {
                // Passing true deletes recursively, so a folder that still holds files is removed
                // instead of making Directory.Delete throw.
                Directory.Delete(tempFolderPath, true);
            }
        }

        public string CreateTempFile(string filename, Stream stream)
        {
            var tempFolderPath = GetTempFolderPath();

            // create the folder if doesn't exists.
            if (!Directory.Exists(tempFolderPath))
            {
                Directory.CreateDirectory(tempFolderPath);
            }

            // File.Create overwrites any existing file with the same name, and the source is
            // copied from its current position.
            using (FileStream writeStream = File.Create(Path.Combine(tempFolderPath, filename)))
            {
                stream.CopyTo(writeStream);

                // Name is the full path of the new file.
                return writeStream.Name;
            }
        }

        public bool TempFileExists(string filename)
        {
            return File.Exists(Path.Combine(GetTempFolderPath(), filename));
        }

        public string GetTempFilePath(string filename)
        {
            return Path.Combine(GetTempFolderPath(), filename);
        }

        public Stream GetTempFileStream(string filename)
        {
            var tempFolderPath = GetTempFolderPath();

            // Null comes back only when the folder is missing; if the folder exists but the file
            // does not, FileMode.Open throws. The caller must dispose the returned stream.
            return Directory.Exists(tempFolderPath) ? new FileStream(Path.Combine(tempFolderPath, filename), FileMode.Open) : null;
        }

        public void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public long GetFileSize(string fileName)
        {
            // Expects a full path, and FileInfo.Length throws when no file exists there.
            return new FileInfo(fileName).Length;
        }

        /// <summary>
        /// For a documents path D the result is D/../tmp/tmpFiles, with ".." left unresolved.
        /// </summary>
        private static string GetTempFolderPath() => Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "tmp"), "tmpFiles");
        
        #endregion
    }
}
