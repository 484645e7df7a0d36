// Stand-in for the Android host: trusts the backend stand-in's certificate (stubs/ClubApi/clubapi.pfx) as a phone trusts the club's.
using System.Security.Cryptography.X509Certificates;

namespace AndroidHost;

static class HostTrust
{
    // Adds the certificate to the current user's Root store when it is missing.
    public static void Install()
    {
        using var pfx = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(AppContext.BaseDirectory, "clubapi.pfx"), null);
        using var cert = X509CertificateLoader.LoadCertificate(pfx.RawData);
        using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        if (store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, false).Count == 0)
            store.Add(cert);
    }
}
