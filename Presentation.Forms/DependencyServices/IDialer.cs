/*
 * Contract for dialing a number, which returns a bool result.
 */
namespace Presentation.Forms.DependencyServices
{
	public interface IDialer
	{
		bool Dial(string number);
	}
}
