/*
 * Asynchronous contract for the settings API version, the municipality list, and file content by
 * name, either as a stream or as a temp file path.
 */
using Shared.ServiceModel.Settings;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Core.DomainServices
{
	public interface ISettingsRepository
	{
		Task<string> SettingsApiVersionAsync();
		Task<IReadOnlyCollection<MunicipalityDto>> GetMunicipalitySettingsAsync();
		Task<Stream> GetFileContentAsync (string filename);
		Task<string> GetTempFilePathForFileAsync(string filename);
	}
}
