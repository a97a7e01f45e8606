/*
 * Contract for reading a SettingsDto by municipality code, saving a SettingsDto, and reading or
 * updating the logged-in municipality code.
 */
using Presentation.Forms.Business.Model;

namespace Presentation.Forms.Business
{
	public interface IUserSettingsStorage
	{
		bool HasValidUserSettings();
		int GetLoggedInMunicipalityCode();
		void UpdateLoggedInMunicipalityCode(int municipalityCode);
		void UpdateUserSettings (SettingsDto settingsDto);
		SettingsDto GetUserSettings (int municipalityCode);
	}
}
