/*
 * Checks how FillAccessLevel maps AccessLevel flags onto the three page-visibility properties of
 * TK2UserSession.
 */
using Core.DomainModels;
using Infrastructure.DataAccess;
using Xunit;

namespace BookTand.Tests.DataAccess
{
    public class TK2UserSessionTests
    {
        /// <summary>
        /// As the rows trace: None opens nothing, CancelAppointment opens appointments and contact,
        /// Journal with Profile opens journal and contact, and Reminders alone opens only contact.
        /// </summary>
        [Theory]
        [InlineData(AccessLevel.None, false, false, false)]
        [InlineData(AccessLevel.CancelAppointment, true, false, true)]
        [InlineData(AccessLevel.Journal | AccessLevel.Profile, false, true, true)]
        [InlineData(AccessLevel.Reminders, false, false, true)]
        public void FillAccessLevel_opens_the_pages_its_rights_allow(AccessLevel accessLevel, bool appointments, bool journal, bool contact)
        {
            var session = new TK2UserSession();

            session.FillAccessLevel(accessLevel);

            Assert.Equal(appointments, session.ShowAppointmentPage);
            Assert.Equal(journal, session.ShowJournalPage);
            Assert.Equal(contact, session.ShowContactPage);
        }
    }
}
