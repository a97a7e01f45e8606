/*
 * Pairs a file name with an open stream. The stream is kept exactly as passed in and is neither
 * read nor disposed here.
 */
using System.IO;

namespace Core.DomainModels
{
    public class Attachment
    {
        public Attachment(string attachmentName, Stream fileStream)
        {
            AttachmentName = attachmentName;
            FileStream = fileStream;
        }

        public string AttachmentName { get; set; }
        public Stream FileStream { get; set; }
    }
}
