/*
 * Flat settings for the mobile app: the mobile number's minimum length and country prefix, whether
 * SMS validation and email are required, how digital mail and the profile email are shown, and the
 * consent licence flag.
 */
namespace Core.DomainModels
{
    public class MobileAppSettingsDto
    {
        public int MobileNumberMinLength { get; set; }
        public string MobileNumberCountryPrefix { get; set; }
        public bool SMSValidationRequired { get; set; }
        public bool EmailRequired { get; set; }
        public bool HideDigitalMail { get; set; }
        public bool AlwaysDigitalMail { get; set; }
        public bool HideEmailOnProfile { get; set; }
        public bool HasConsentLicense { get; set; }
    }
}
