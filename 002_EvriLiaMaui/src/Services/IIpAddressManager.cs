/*
 * Contract that returns an IP address as a string.
 */
namespace EvriLia.Maui.Services;

public interface IIpAddressManager {
    string GetIpAddress();
}
