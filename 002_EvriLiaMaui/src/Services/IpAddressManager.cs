/*
 * Returns the first address DNS resolves for the device's own host name.
 */
using System.Net;
using System.Net.Sockets;

namespace EvriLia.Maui.Services;

public class IpAddressManager : IIpAddressManager
{
    public string GetIpAddress()
    { 
        return Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
    }
}
