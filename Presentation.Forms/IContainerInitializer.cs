/*
 * Contract that builds an XLabs IDependencyContainer for the given App.
 */
using XLabs.Ioc;

namespace Presentation.Forms
{
	public interface IContainerInitializer
	{
		IDependencyContainer Initialize(App app);
	}
}
