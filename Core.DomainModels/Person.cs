/*
 * Gathers a citizen's profile: name and contact details, notification and mail-channel choices,
 * the default clinic and care provider, and mobile validation state. It also holds consent and
 * health-scheme flags, the health scheme and its questions, family relations, and an age with two
 * derived age-band checks. Only the name and age checks are computed; everything else is set by
 * the caller.
 */
using System.Collections.Generic;

namespace Core.DomainModels
{
    public class Person
    {
        public int Id { get; set; }
        public string GivenNames { get; set; }
        public string SurName { get; set; }

        public string FullName
        {
            // Joins the given names and surname with a single space. A null part becomes empty, so
            // a null GivenNames with SurName "Hansen" gives " Hansen".
            get { return GivenNames + " " + SurName; }
        }

        public string Telephone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }

        public bool NotifyByEmailWhenTimeChanged { get; set; }
        public bool NotifyByEmailWhenNewReminder { get; set; }
        public bool NotifyBySMSWhenTimeChanged { get; set; }
        public bool NotifyBySMSWhenNewReminder { get; set; }
        public bool NotifyByDigitalPost { get; set; }
        public EmailChoice EmailChoice { get; set; }
        public bool HasDigitalMail { get; set; }
        public bool BorgerBookingAccess { get; set; }

        #region Clinic

        public int DefaultClinicId { get; set; }
        public string DefaultClinicName { get; set; }
        public string DefaultClinicAddress { get; set; }
        #endregion

        #region Care provider

        public int DefaultPersonelId { get; set; }
        public string DefaultPersonelName { get; set; }

        #endregion

        public bool MobileNumberValidated { get; set; }

        public string MobileNumberValidationCode { get; set; }

        public bool NotifyByNemSMS { get; set; }

        public GenereltSamtykkeValgMuligheder ConsentForParentChildRelation { get; set; }
        /// <summary>
        /// Starts as an empty dictionary, so lookups work before any options are assigned.
        /// </summary>
        public Dictionary<GenereltSamtykkeValgMuligheder, string> ConsentOptions { get; set; } = new Dictionary<GenereltSamtykkeValgMuligheder, string>();
        public int FamilierelationId { get; set; }

        public bool IsHealthSchemeTooOld { get; set; }
        /// <summary>
        /// Defaults to true, unlike the other bool flags, which default to false.
        /// </summary>
        public bool IsConsentSet { get; set; } = true;
        public bool PresentConsentRules { get; set; }
        public bool RequiresNoteWhenYes { get; set; }
        public HealthScheme HealthScheme { get; set; }
        /// <summary>
        /// Has no initializer and stays null until assigned; the same holds for FamilyRelations.
        /// </summary>
        public IList<HealthSchemeQuestion> HealthSchemeQuestions { get; set; }

        /// <summary>
        /// Sundhedsskemaet er nyt og skal bekræftes
        /// </summary>
        public bool RequiresConfirmation { get; set; }

        public bool ConfirmationGiven { get; set; }

        /// <summary>
        /// Aktuelt sundhedsskema mangler læge
        /// </summary>
        public bool RequiresDoctorsName { get; set; }

        public bool ShowConsentInfoOnBookingConfirmation { get; set; }

        public IList<PersonFamilyRelation> FamilyRelations { get; set; }

        /// <summary>
        /// Age is stored, not computed from a birth date.
        /// </summary>
        public int Age { get; set; }

        /// <summary>
        /// True for ages 15, 16 and 17 only. For example, 14 gives false and 18 gives false.
        /// </summary>
        public bool IsAge15OrAboveAndUnder18
        {
            get { return Age >= 15 && Age < 18; }
        }

        /// <summary>
        /// Age defaults to 0, so a Person whose Age is never set counts as under 18.
        /// </summary>
        public bool IsAgeUnder18
        {
            get { return Age < 18; }
        }

        public bool AddressProtection { get; set; }

        public bool NotificationIgnoreAddressProtection { get; set; }
    }
}
