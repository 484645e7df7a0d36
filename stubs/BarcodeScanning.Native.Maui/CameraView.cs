// Stand-in for BarcodeScanning.Native.Maui (not served here): a camera view with no camera; the host tells it what it sees through Detect.
using System.Windows.Input;

namespace BarcodeScanning
{
    [Flags]
    public enum BarcodeFormats
    {
        None = 0, Code128 = 1, Code39 = 2, Code93 = 4, CodaBar = 8, DataMatrix = 16, Ean13 = 32, Ean8 = 64,
        Itf = 128, QRCode = 256, Upca = 512, Upce = 1024, Pdf417 = 2048, Aztec = 4096, All = 8191
    }

    public enum CaptureQuality { Lowest, Low, Medium, High, Highest }

    /// <summary>
    /// Only the value and the format are carried here; the library's result also holds more, such
    /// as the raw value and where the code sits in the image.
    /// </summary>
    public class BarcodeResult
    {
        public string DisplayValue { get; init; }
        public BarcodeFormats BarcodeFormat { get; init; }
    }

    public class CameraView : View
    {
        public static readonly BindableProperty CameraEnabledProperty = BindableProperty.Create(nameof(CameraEnabled), typeof(bool), typeof(CameraView), false);
        public static readonly BindableProperty BarcodeSymbologiesProperty = BindableProperty.Create(nameof(BarcodeSymbologies), typeof(BarcodeFormats), typeof(CameraView), BarcodeFormats.All);
        public static readonly BindableProperty OnDetectionFinishedCommandProperty = BindableProperty.Create(nameof(OnDetectionFinishedCommand), typeof(ICommand), typeof(CameraView));
        public static readonly BindableProperty TapToFocusEnabledProperty = BindableProperty.Create(nameof(TapToFocusEnabled), typeof(bool), typeof(CameraView), false);
        public static readonly BindableProperty CaptureQualityProperty = BindableProperty.Create(nameof(CaptureQuality), typeof(CaptureQuality), typeof(CameraView), CaptureQuality.Medium);

        public bool CameraEnabled { get => (bool)GetValue(CameraEnabledProperty); set => SetValue(CameraEnabledProperty, value); }
        public BarcodeFormats BarcodeSymbologies { get => (BarcodeFormats)GetValue(BarcodeSymbologiesProperty); set => SetValue(BarcodeSymbologiesProperty, value); }
        public ICommand OnDetectionFinishedCommand { get => (ICommand)GetValue(OnDetectionFinishedCommandProperty); set => SetValue(OnDetectionFinishedCommandProperty, value); }
        public bool TapToFocusEnabled { get => (bool)GetValue(TapToFocusEnabledProperty); set => SetValue(TapToFocusEnabledProperty, value); }
        public CaptureQuality CaptureQuality { get => (CaptureQuality)GetValue(CaptureQualityProperty); set => SetValue(CaptureQualityProperty, value); }

        // The camera sees a code: reported only while enabled and when the format is one it looks for.
        public void Detect(string value, BarcodeFormats format)
        {
            if (!CameraEnabled || (BarcodeSymbologies & format) == 0)
                return;
            IReadOnlySet<BarcodeResult> results = new HashSet<BarcodeResult> { new() { DisplayValue = value, BarcodeFormat = format } };
            if (OnDetectionFinishedCommand?.CanExecute(results) == true)
                OnDetectionFinishedCommand.Execute(results);
        }
    }
}

namespace BarcodeScanning.Native.Maui
{
    // Only imported by the app; nothing in it is called.
    public static class NamespaceInfo
    {
    }
}
