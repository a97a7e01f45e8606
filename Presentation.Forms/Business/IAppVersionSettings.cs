/*
 * Contract for app-wide settings exposed as settable properties, plus FillSettings, which takes a
 * MobileAppSettingsDto and the logged-in municipality version string.
 */
using Core.DomainModels;

namespace Presentation.Forms.Business
{
public interface IAppVersionSettings
	{
		string Tk2BackendVersion { get; set; }
		bool HasConsentLicense { get; set; }
		int MobileNumberMinLength { get; set; }
		string MobileNumberCountryPrefix { get; set; }
		bool SMSValidationRequired { get; set; }
		bool EmailRequired { get; set; }
		bool HideDigitalMail { get; set; }
		bool AlwaysDigitalMail { get; set; }
		bool HideEmailOnProfile { get; set; }
		bool IsMunicipalityCompatibleWith27AndAbove { get; set; }
		bool IsMunicipalityCompatibleWith28AndAbove { get; set; }
		void FillSettings(MobileAppSettingsDto mobileAppSettingsDto, string loggedInMunicipalityVersion);
		/// <summary>
		/// Each check method takes a version string and returns a bool; each matches one of the two
		/// settable compatibility flags of the same name.
		/// </summary>
		bool IsMunicipalityCompatibleWith27AndAboveCheck(string loggedInMunicipalityVersion);
		bool IsMunicipalityCompatibleWith28AndAboveCheck(string loggedInMunicipalityVersion);
	}
}
