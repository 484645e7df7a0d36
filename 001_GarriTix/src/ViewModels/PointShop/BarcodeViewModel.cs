/*
 * Drives the barcode scanner screen, which can only report back to the previous page. The camera
 * is switched on when the page appears and off when it disappears, and detection batches arrive
 * through DetectionFinishedCommand. The first result of a batch decides which key goes back
 * through GoBackAsync. The close and info commands also navigate back, each with its own key.
 */
using BarcodeScanning;
using System.Windows.Input;
using EvriLia.Shared.ViewModels;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.ViewModels.PointShop;

public class BarcodeViewModel : BaseViewModel
{
    private bool _cameraEnabled;

    private readonly IPlatformFunctions _platformFunctions;

    public ICommand DetectionFinishedCommand { get; set; }

    public bool CameraEnabled
    {
        get => _cameraEnabled;
        set => SetProperty(ref _cameraEnabled, value);
    }
    public ICommand CloseCommand => new Command(async () => await CloseAsync());
    public ICommand InfoCommand => new Command(async () => await InfoAsync());

    public BarcodeViewModel(IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        _platformFunctions = platformFunctions;
        DetectionFinishedCommand = new Command<IReadOnlySet<BarcodeResult>>(set => ScannerResult(set));
    }

    /// <summary>
    /// Acts only while the camera is enabled, and turns it off before navigating, so batches that
    /// arrive during navigation are ignored. Only the first result is read. An all-digit value such
    /// as "4006381333931" counts as numeric in any format and returns ScannerError. An empty value
    /// also counts as numeric, because All is true on an empty sequence. EAN-13 and QR codes return
    /// ScannerError whatever their value. A non-numeric DataMatrix value such as "AB12" returns
    /// ScannerCodeFound with "AB12". Any other format leaves the camera off and does not navigate.
    /// </summary>
    async Task ScannerResult(object e)
    {
        if (CameraEnabled && e is IReadOnlySet<BarcodeResult> results && results.Count > 0)
        {
            CameraEnabled = false;
            var firstValue = results.First().DisplayValue;
            var firstType = results.First().BarcodeFormat;

            var IsNumber = firstValue.All(c => c is >= '0' and <= '9');

            if ((firstType == BarcodeFormats.Ean13 || firstType == BarcodeFormats.QRCode) || IsNumber)
            {
                await _platformFunctions.GoBackAsync(new Dictionary<string, object>
                {
                    { "ScannerError", "" }
                });
            }
            else if (firstType == BarcodeFormats.DataMatrix)
            {
                await _platformFunctions.GoBackAsync(new Dictionary<string, object>
                {
                    { "ScannerCodeFound", firstValue }
                });
            }
        }
    }

    private async Task CloseAsync()
    {
        await _platformFunctions.GoBackAsync(new Dictionary<string, object>
{
    { "ScannerClosed", "" }
});
    }

    private async Task InfoAsync()
    {
        await _platformFunctions.GoBackAsync(new Dictionary<string, object>
{
    { "ScannerInfo", "" }
});
    }
    public override void OnAppearing()
    {
        base.OnAppearing();

        // Re-arms ScannerResult, which discards results while CameraEnabled is false.
        CameraEnabled = true;
    }
    public override void OnDisappearing()
    {
        base.OnDisappearing();

        CameraEnabled = false;
    }
}
