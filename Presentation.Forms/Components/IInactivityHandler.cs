/*
 * Callback contract with one method, passed to an inactivity monitor's Initialize.
 */
namespace Presentation.Forms.Components
{
	public interface IInactivityHandler
	{
		void HandleInactivity();
	}
}
