/*
 * Client contract with silent login; WaitForServerAvailable defaults to false.
 */
namespace EvriLia.Shared.Services;
public interface IMyRestClientGeneric
{
	Task<bool> SilentLogin(bool navigateToLoginOnError = false);

	bool WaitForServerAvailable => false;
}
