/*
 * Async contract for showing a message, a prompt that returns a bool, or an action sheet that
 * returns a string.
 */
using System.Threading.Tasks;

namespace Presentation.Forms.DependencyServices
{
	public interface IDialogService
	{
		Task ShowMessageAsync(string message, string title = null, string positiveText = null);
		Task<bool> ShowPromptAsync (string message, string title = null, string positiveText = null, string negativeText = null);
		/// <summary>
		/// The params array lists the options, separate from the title, cancel and destruction
		/// arguments.
		/// </summary>
		Task<string> ShowActionSheetAsync (string title, string cancel, string destruction, params string[] buttons);
	}
}
