using Core.DomainModels;

namespace Core.DomainServices
{
	/// <summary>
	/// The logged-in user and what the user may see; one instance serves the whole app.
	/// </summary>
	public interface ITK2UserSession
	{
		string UserId { get; }
		/// <summary>
		/// The chosen municipality's TK2 address, which every TK2 call goes to.
		/// </summary>
		string MunicipalityBaseAddress { get; set; }
		/// <summary>
		/// Starts a new user with no access until FillAccessLevel is called.
		/// </summary>
		void RenewUser(string userId, bool showJournalAndMessages);
		void FillAccessLevel(AccessLevel accessLevel);
		bool ShowAppointmentPage { get; }
		bool ShowContactPage { get; }
		/// <summary>
		/// As given to RenewUser: the login was confirmed with the fingerprint.
		/// </summary>
		bool ShowJournalAndMessages { get; }
		bool ShowJournalAndMessagesOnlyIOS { get; set; }
		bool ShowJournalPage { get; }
	}
}
