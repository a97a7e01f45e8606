using Core.DomainModels;
using Core.DomainServices;
using System.Net;

namespace Infrastructure.DataAccess
{
    /// <summary>
    /// Holds the logged-in user and the pages the access level opens. The cookie container keeps
    /// the backend's session cookie for every TK2ApiClient.
    /// </summary>
    public class TK2UserSession : ITK2UserSession
    {
        public CookieContainer CookieContainer { get; set; }

        public string MunicipalityBaseAddress { get; set; }

        public string UserId { get; private set; }

        public bool ShowJournalAndMessages { get; private set; }

        public bool ShowJournalAndMessagesOnlyIOS { get; set; }

        /// <summary>
        /// Any appointment right opens the appointment pages.
        /// </summary>
        public bool ShowAppointmentPage { get; private set; }

        /// <summary>
        /// The journal right opens the journal and the messages pages.
        /// </summary>
        public bool ShowJournalPage { get; private set; }

        /// <summary>
        /// Any right at all opens the contact page.
        /// </summary>
        public bool ShowContactPage { get; private set; }

        public void RenewUser(string userId, bool showJournalAndMessages)
        {
            UserId = userId;
            ShowJournalAndMessages = showJournalAndMessages;
            FillAccessLevel(AccessLevel.None);
        }

        public void FillAccessLevel(AccessLevel accessLevel)
        {
            const AccessLevel appointmentRights = AccessLevel.CreateAppointment | AccessLevel.CreateEmergencyAppointment
                | AccessLevel.MoveAppointment | AccessLevel.CancelAppointment;

            ShowAppointmentPage = (accessLevel & appointmentRights) != AccessLevel.None;
            ShowJournalPage = (accessLevel & AccessLevel.Journal) != AccessLevel.None;
            ShowContactPage = accessLevel != AccessLevel.None;
        }
    }
}
