/*
 * Contract for reporting app touches, deactivation, reactivation and page appearance, and for
 * inactivity logout.
 */
namespace Presentation.Forms.Components
{
	public interface IActivityHandler
	{
		void AppTouched();
		void AppIsDeactivated();
		void AppIsReactivated();
		bool PageIsAppearing();
		void LogoutIfInactive();
	}
}
