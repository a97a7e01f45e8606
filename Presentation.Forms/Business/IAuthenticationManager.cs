/*
 * Contract for an asynchronous login with a user and a municipality that returns a bool, and for
 * logout.
 */
using Core.DomainModels;
using Shared.ServiceModel.Settings;

namespace Presentation.Forms.Business
{
	using System.Threading.Tasks;

	public interface IAuthenticationManager
	{
		Task<bool> LoginAsync (UserDto userDto, MunicipalityDto municipalityDto);
		void Logout();
	}
}
