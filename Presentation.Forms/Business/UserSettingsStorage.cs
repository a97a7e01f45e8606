/*
 * Persists login settings through a key-value storage service. Each municipality code has its own
 * entries for its MunicipalityDto and activation code. These keys are formed by appending the code
 * to a fixed prefix. One separate entry records which municipality code is logged in.
 * UpdateUserSettings writes all three entries; GetUserSettings reads the per-municipality pair
 * back for a given code.
 */
using Presentation.Forms.Business.Model;
using Presentation.Forms.DependencyServices;
using Shared.Extensions;
using Shared.ServiceModel.Settings;

namespace Presentation.Forms.Business
{
    public class UserSettingsStorage : IUserSettingsStorage
    {
        #region Constructor

        public UserSettingsStorage(IStorageService storageService)
        {
            storageService.ThrowIfParameterIsNull(nameof(storageService));

            StorageService = storageService;
        }

        #endregion Constructor

        #region Properties

        private IStorageService StorageService { get; }

        private const string LoggedInMunicipalityCodeKey = "LoggedInMunicipalityCodeKey";

        private const string MunicipalityCodeKey = "MunicipalityCodeStorageKey";

        private const string ActivationCodeStorageKey = "ActivationCodeStorageKey";

        #endregion Properties

        #region IUserSettingsStorage

        public bool HasValidUserSettings()
        {
            // Valid means the logged-in code read back is nonzero, so a stored 0 counts as no
            // settings and cannot serve as a real municipality code.
            return GetLoggedInMunicipalityCode() != 0;
        }

        /// <summary>
        /// Reads both entries for the given code without checking that it is the logged-in
        /// municipality.
        /// </summary>
        public SettingsDto GetUserSettings(int municipalityCode)
        {
            return new SettingsDto
            {
                Municipality = GetMunicipality(municipalityCode.ToString()),
                ActivationCode = GetActivationCode(municipalityCode.ToString())
            };
        }

        public void UpdateUserSettings(SettingsDto settingsDto)
        {
            // Municipality must not be null, since its code is read here. Example: code 123 gives
            // the keys MunicipalityCodeStorageKey123 and ActivationCodeStorageKey123.
            string municipalityCacheKey = settingsDto.Municipality.MunicipalityCode.ToString();

            // Saving settings also marks this municipality as the logged-in one, which is what
            // HasValidUserSettings checks.
            UpdateLoggedInMunicipalityCode(settingsDto.Municipality.MunicipalityCode);

            UpdateMunicipality(municipalityCacheKey, settingsDto.Municipality);
            UpdateActivationCode(municipalityCacheKey, settingsDto.ActivationCode);
        }

        public int GetLoggedInMunicipalityCode()
        {
            return StorageService.LoadObject<int>(LoggedInMunicipalityCodeKey);
        }

        public void UpdateLoggedInMunicipalityCode(int municipalityCode)
        {
            StorageService.SaveObject(LoggedInMunicipalityCodeKey, municipalityCode);
        }

        private MunicipalityDto GetMunicipality(string municipalityCodeStorageKey)
        {
            // The prefix and code are joined with no separator. Codes are only ever appended to
            // this one prefix, so keys stay distinct per code.
            var key = $"{ MunicipalityCodeKey }{ municipalityCodeStorageKey }";
            return StorageService.LoadObject<MunicipalityDto>(key);
        }

        private void UpdateMunicipality(string municipalityCodeStorageKey, MunicipalityDto municipalityDto)
        {
            var key = $"{ MunicipalityCodeKey }{ municipalityCodeStorageKey }";
            StorageService.SaveObject(key, municipalityDto);
        }

        private string GetActivationCode(string municipalityCodeStorageKey)
        {
            // Uses the same code suffix as the municipality entry, so both values for one code are
            // read and written in step.
            var key = $"{ ActivationCodeStorageKey }{ municipalityCodeStorageKey }";
            return StorageService.LoadObject<string>(key);
        }

        private void UpdateActivationCode(string municipalityCodeStorageKey, string activationCode)
        {
            var key = $"{ ActivationCodeStorageKey }{ municipalityCodeStorageKey }";
            StorageService.SaveObject(key, activationCode);
        }

        #endregion IUserSettingsStorage
    }
}
