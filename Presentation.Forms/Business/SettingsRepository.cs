/*
 * Reads settings from the settings API: the API version as raw text, the municipality list
 * deserialized from JSON, and named files as streams. GetTempFilePathForFileAsync keeps a copy of
 * a file in temporary storage and returns its local path. It downloads only when no temp copy
 * exists yet.
 */
using Presentation.Forms.ApiClients;
using Shared.Extensions;
using Core.DomainServices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.ServiceModel.Settings;
using Presentation.Forms.DependencyServices;
using System.IO;

namespace Presentation.Forms.Business
{
    public class SettingsRepository : ISettingsRepository
    {
        #region Constructor

        public SettingsRepository(ISettingsApiClient settingsApiClient,
            IFileStorageService fileStorageService)
        {
            SettingsApiClient = settingsApiClient;
            FileStorageService = fileStorageService;
        }
        #endregion Constructor

        #region Properties

        public ISettingsApiClient SettingsApiClient { get; }

        public IFileStorageService FileStorageService { get; }

        #endregion Properties

        #region ISettingsRepository

        public async Task<string> SettingsApiVersionAsync()
        {
            string response = await SettingsApiClient.GetAsync(@"Api/Settings/Version");

            // The response already received is handed back through a started task; nothing more is
            // done with it.
            return await Task.Factory.StartNew(() =>
            {
                return response;
            });
        }

        public async Task<IReadOnlyCollection<MunicipalityDto>> GetMunicipalitySettingsAsync()
        {
            string response = await SettingsApiClient.GetAsync(@"Api/Settings/Municipality");

            return await Task.Factory.StartNew(() =>
            {
                // A JSON "null" body deserializes to null rather than an empty collection.
                return JsonConvert.DeserializeObject<IReadOnlyCollection<MunicipalityDto>>(response);
            });
        }

        public async Task<Stream> GetFileContentAsync(string filename)
        {
            // Null or blank names are rejected before any request is made.
            filename.ThrowIfParameterIsNullOrWhiteSpace(nameof(filename));
            var request = $@"Api/Settings/File?filename={filename}";
            return await SettingsApiClient.GetStreamAsync(request);
        }

        public async Task<string> GetTempFilePathForFileAsync(string filename)
        {
            filename.ThrowIfParameterIsNullOrWhiteSpace(nameof(filename));
            try
            {
                // A file already in temp storage is not downloaded again, so later calls for the
                // same name return the cached copy even if the server's file has changed.
                if (!FileStorageService.TempFileExists(filename))
                {
                    // The download stream is disposed once CreateTempFile has used it.
                    using (var fileStream = await GetFileContentAsync(filename))
                    {
                        FileStorageService.CreateTempFile(filename, fileStream);
                    }
                }
                return FileStorageService.GetTempFilePath(filename);
            }
            catch
            {
                // In case service call fails, return null and show placeholder image
                return null;
            }
        }

        #endregion ISettingsRepository
    }

}
