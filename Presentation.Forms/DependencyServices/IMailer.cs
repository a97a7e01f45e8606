/*
 * Contract whose Create method takes a mail string and returns a bool.
 */
namespace Presentation.Forms.DependencyServices
{
	public interface IMailer
	{
		bool Create (string mail);
	}
}
