/*
 * Holds the mobile app settings for the logged-in municipality, based on its backend version.
 * FillSettings first works out two version flags from the version string, then copies the DTO's
 * mobile settings into the properties only when the version is 2.7 or above. A null, blank or
 * unparsable version throws from the checks before either flag is assigned. Tk2BackendVersion is
 * not set anywhere in this class.
 */
using System;

using Core.DomainModels;

using Shared.Extensions;

namespace Presentation.Forms.Business
{
    public class AppVersionSettings : IAppVersionSettings
    {
        /// <summary>
        /// The 2.7 threshold used by the 2.7 check; the 2.8 check compares against its own literal
        /// instead.
        /// </summary>
        private static readonly string BreakingChangesVersion = "2.7";

        public AppVersionSettings()
        {
        }

        public string Tk2BackendVersion { get; set; }

        public bool HasConsentLicense { get; set; }

        public int MobileNumberMinLength { get; set; }

        public string MobileNumberCountryPrefix { get; set; }

        public bool SMSValidationRequired { get; set; }

        public bool EmailRequired { get; set; }

        public bool HideDigitalMail { get; set; }

        public bool AlwaysDigitalMail { get; set; }

        public bool HideEmailOnProfile { get; set; }

        public bool IsMunicipalityCompatibleWith27AndAbove { get; set; }

        public bool IsMunicipalityCompatibleWith28AndAbove { get; set; }

        public void FillSettings(MobileAppSettingsDto mobileAppSettingsDto, string loggedInMunicipalityVersion)
        {
            IsMunicipalityCompatibleWith27AndAbove =
                IsMunicipalityCompatibleWith27AndAboveCheck(loggedInMunicipalityVersion);
            // Computed separately from the 2.7 flag, so "2.8" sets both flags true, while "2.7.5"
            // sets only the 2.7 flag.
            IsMunicipalityCompatibleWith28AndAbove =
                IsMunicipalityCompatibleWith28AndAboveCheck(loggedInMunicipalityVersion);

            // Below 2.7 the method returns before the mobile settings are touched, so earlier
            // values stay (only 2.7 and above reads them) and a null DTO is accepted.
            if (IsMunicipalityCompatibleWith27AndAbove == false)
            {
                return;
            }

            if (mobileAppSettingsDto == null)
            {
                throw new ArgumentException($"{nameof(AppVersionSettings)} cannot be null", nameof(AppVersionSettings));
            }

            // Reached only with a non-null DTO at 2.7 or above; the DTO's eight values overwrite
            // the current ones every time.
            MobileNumberMinLength = mobileAppSettingsDto.MobileNumberMinLength;
            MobileNumberCountryPrefix = mobileAppSettingsDto.MobileNumberCountryPrefix;
            SMSValidationRequired = mobileAppSettingsDto.SMSValidationRequired;
            EmailRequired = mobileAppSettingsDto.EmailRequired;
            HideDigitalMail = mobileAppSettingsDto.HideDigitalMail;
            AlwaysDigitalMail = mobileAppSettingsDto.AlwaysDigitalMail;
            HideEmailOnProfile = mobileAppSettingsDto.HideEmailOnProfile;
            HasConsentLicense = mobileAppSettingsDto.HasConsentLicense;
        }

        public bool IsMunicipalityCompatibleWith27AndAboveCheck(string loggedInMunicipalityVersion)
        {
            // A null or blank version throws here, before Version parsing can fail with its own
            // exception.
            loggedInMunicipalityVersion.ThrowIfParameterIsNullOrWhiteSpace(nameof(loggedInMunicipalityVersion));

            // Version needs at least major.minor, so "2" throws; parts compare as numbers, so
            // "2.10" is newer than "2.7".
            var version = new Version(loggedInMunicipalityVersion);
            var result = version.CompareTo(new Version(BreakingChangesVersion));
            // Exactly 2.7 compares as zero and passes; 2.7.1 ranks above 2.7 because its extra
            // build part counts as newer.
            return result >= 0;
        }

        public bool IsMunicipalityCompatibleWith28AndAboveCheck(string loggedInMunicipalityVersion)
        {
            loggedInMunicipalityVersion.ThrowIfParameterIsNullOrWhiteSpace(nameof(loggedInMunicipalityVersion));

            // Parses the same way as the 2.7 check, so "2.9" and "2.10" both compare as 2.8 or
            // above.
            var version = new Version(loggedInMunicipalityVersion);
            var result = version.CompareTo(new Version("2.8"));
            return result >= 0;
        }
    }
}
