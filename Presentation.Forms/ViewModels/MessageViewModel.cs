using System;
using System.Threading.Tasks;
using Core.DomainServices;
using Infrastructure.DataAccess.Models;
using Presentation.Forms.DataFormatters;
using Presentation.Forms.DependencyServices;
using PropertyChanged;
using Xamarin.Essentials;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// One message of a person. Setting Read to true marks the message read at the backend.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class MessageViewModel : IViewModel
    {
        private readonly ITK2Repository repository;
        private readonly IDateTimeFormatter dateTimeFormatter;
        private readonly IFileStorageService fileStorageService;
        private readonly IExceptionHandler exceptionHandler;
        private bool read;

        public MessageViewModel(Message message)
        {
            repository = Resolver.Resolve<ITK2Repository>();
            dateTimeFormatter = Resolver.Resolve<IDateTimeFormatter>();
            fileStorageService = Resolver.Resolve<IFileStorageService>();
            exceptionHandler = Resolver.Resolve<IExceptionHandler>();

            Id = message.Id;
            Subject = message.Subject;
            Message = message.Text;
            DocumentNote = message.DocumentNote;
            // The backend gives UTC; the message shows Danish time.
            Date = dateTimeFormatter.ConvertUtcToDanishTimeZone(message.Date);
            AttachmentName = message.AttachmentName;
            // The field, not the property, so loading a read message does not mark it again.
            read = message.Read;
        }

        public int Id { get; }

        public string Subject { get; }

        public string Message { get; }

        public string DocumentNote { get; }

        public DateTime Date { get; }

        public string AttachmentName { get; }

        public string DateString => dateTimeFormatter.GetDateAndTime(Date);

        /// <summary>
        /// The details part holds the document note and the attachment, so it shows only when
        /// there is an attachment.
        /// </summary>
        public bool ShowMessageDetails => AttachmentName != null;

        public bool Read
        {
            get => read;
            set
            {
                if (read == value) return;

                read = value;
                // Only the step to read goes to the backend; the setter does not wait for it.
                if (value)
                {
                    exceptionHandler.WrapWithExceptionHandlingAsync(() => repository.MarkMessageReadAsync(Id));
                }
            }
        }

        public bool NotRead => !Read;

        /// <summary>
        /// Fetches the attachment, keeps it as a temp file and opens that file.
        /// </summary>
        public async Task GetAttachment()
        {
            await exceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                var attachment = await repository.GetMessageAttachmentAsync(Id);
                string path;
                using (attachment.FileStream)
                {
                    path = fileStorageService.CreateTempFile(attachment.AttachmentName, attachment.FileStream);
                }

                await Launcher.OpenAsync(new Uri(path));
            });
        }
    }
}
