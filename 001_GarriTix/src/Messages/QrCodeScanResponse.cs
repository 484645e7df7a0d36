/*
 * The two message kinds a QR scan reports: info or error.
 */
namespace GarriTix.Messages
{
    public enum QrCodeScanResponse
    {
        ScanInfoMessage,
        ScanErrorMessage,
    }
}
