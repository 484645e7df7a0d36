/*
 * Shows the back camera on a full-screen surface and runs a Play Services Vision barcode detector
 * over it for QR, EAN-13 and Data Matrix codes. Surface callbacks start and stop the camera. The
 * activity is also the detector's processor, so ReceiveDetections receives each batch of results.
 * The first result becomes a QrCodeFoundMessage sent on the app dispatcher. Because the activity
 * also listens for that message, any such send closes it.
 */
using Android.App;
using Android.Content.PM;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.OS;
using Android.Runtime;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using AndroidX.AppCompat.App;
using Android.Widget;
using Java.Util;
using EvriLia.Maui;
using EvriLia.Maui.Views.Cells.Base;
using EvriLia.Shared.Helpers;
using static EvriLia.Shared.Constants.ServiceConstants;

namespace GarriTix;

[Activity(Label = "QrReaderByCamera", MainLauncher = false, Theme = "@style/Theme.AppCompat.Light.NoActionBar")]
public class ScanActivity : AppCompatActivity, Android.Views.ISurfaceHolderCallback,
                                               Android.Gms.Vision.Detector.IProcessor
{
    Android.Gms.Vision.Barcodes.BarcodeDetector barcodeDetector;
    Android.Gms.Vision.CameraSource cameraSource;
    Android.Widget.Button cancelButton;
    /// <summary>
    /// This is set by the first detection and never cleared, so each activity instance reports at
    /// most one code.
    /// </summary>
    bool hasFoundCode = false;
    Android.Widget.ImageButton infoButton;
    Android.Widget.TextView scanningHelp, scanningTitle;
    Android.Views.SurfaceView surfaceView;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        SetContentView(Resource.Layout.ScanLayout);

        surfaceView = FindViewById<Android.Views.SurfaceView>(Resource.Id.surfaceView);

        scanningTitle = FindViewById<Android.Widget.TextView>(Resource.Id.scanTitle);
        scanningTitle.Text = AppResources.Scan_Code;

        scanningHelp = FindViewById<Android.Widget.TextView>(Resource.Id.scan_help);
        scanningHelp.Text = AppResources.Scan_Overlay;
        scanningHelp.TextAlignment = Android.Views.TextAlignment.Center;

        cancelButton = FindViewById<Android.Widget.Button>(Resource.Id.cancel_button);
        cancelButton.Text = AppResources.Close;
        cancelButton.SetTextColor(Android.Graphics.Color.White);
        cancelButton.Click += (b, c) =>
        {
            OnBackPressed();
        };

        infoButton = FindViewById<Android.Widget.ImageButton>(Resource.Id.infoButton);
        infoButton.Click += (b, c) =>
        {
            OnBackPressed();
            // The activity closes first and then sends the info marker in place of a scanned
            // value. Its own registration for this message then calls OnBackPressed once more.
            WeakReferenceMessenger.Default.Send(new QrCodeFoundMessage(QrCodeScanResponse.ScanInfoMessage.ToString()));
        };

        barcodeDetector =
            new Android.Gms.Vision.Barcodes.BarcodeDetector.Builder(this)
                .SetBarcodeFormats(BarcodeFormat.QrCode | BarcodeFormat.Ean13 | BarcodeFormat.DataMatrix)
                .Build();

        var displayInfo = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo;

        int cameraSourceWidth = (int)displayInfo.Width;
        int cameraSourceHeight = (int)displayInfo.Height;

        // In Rotation0 the preview size is requested with the display's width and height swapped,
        // so the longer side is passed as the width. For example, a 1080 by 2400 display asks for
        // 2400 by 1080.
        if (displayInfo.Rotation == Microsoft.Maui.Devices.DisplayRotation.Rotation0)
        {
            cameraSourceWidth = (int)displayInfo.Height;
            cameraSourceHeight = (int)displayInfo.Width;
        }
        else
        {
            cameraSourceWidth = (int)displayInfo.Width;
            cameraSourceHeight = (int)displayInfo.Height;
        }

        cameraSource =
            new Android.Gms.Vision.CameraSource.Builder(this, barcodeDetector)
                .SetRequestedPreviewSize(cameraSourceWidth, cameraSourceHeight)
                .SetAutoFocusEnabled(true)
                .SetRequestedFps(30.0f)
                .SetFacing(CameraFacing.Back)
                .Build();

        if (surfaceView != null)
            surfaceView.Holder.AddCallback(this);

        // From this point on, detection results go to ReceiveDetections on this instance.
        barcodeDetector.SetProcessor(this);

        // When the detector cannot run on this device, the activity closes and shows an alert
        // instead. The alert call is not awaited.
        if (!barcodeDetector.IsOperational)
        {
            OnBackPressed();
            ServiceHelper.GetService<EvriLia.Shared.Services.Interfaces.IDialogService>()!.ShowAlertAsync(AppResources.Scanner_Unavailable_Android, null, AppResources.Ok);
        }

        // Any QrCodeFoundMessage closes the scanner, including the ones this activity sends
        // itself. The registration is removed in OnDestroy.
        WeakReferenceMessenger.Default.Register<QrCodeFoundMessage>(this, (r, m) =>
        {
            OnBackPressed();
        });
    }

    protected override void OnResume()
    {
        base.OnResume();
    }

    protected override void OnPause()
    {
        base.OnPause();
    }

    protected override void OnDestroy()
    {
        WeakReferenceMessenger.Default.Unregister<QrCodeFoundMessage>(this);
        base.OnDestroy();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }


    protected override void OnStop()
    {
        base.OnStop();
    }

    public void SurfaceChanged(Android.Views.ISurfaceHolder holder, [GeneratedEnum] Android.Graphics.Format format, int width, int height)
    {

    }

    public void SurfaceCreated(Android.Views.ISurfaceHolder holder)
    {
        try
        {
            // The preview starts only once the surface exists. An InvalidOperationException from
            // Start is caught and ignored.
            cameraSource.Start(surfaceView.Holder);
        }
        catch (System.InvalidOperationException)
        {

        }
    }

    public void SurfaceDestroyed(Android.Views.ISurfaceHolder holder)
    {
        // The camera stops when the surface goes away and starts again when SurfaceCreated is
        // called.
        cameraSource.Stop();
    }

    public void ReceiveDetections(Android.Gms.Vision.Detector.Detections detections)
    {
        if (detections != null)
        {
            var barcodes = detections.DetectedItems;
            if (barcodes != null && barcodes.Size() > 0)
            {
                // Only the first item in the batch is read, however many codes are in view.
                var dialogResult = barcodes.ValueAt(0);
                var barcode = (Barcode)dialogResult;
                var format = barcode.Format;
                var result = barcode.RawValue;

                if (!hasFoundCode)
                {
                    hasFoundCode = true;

                    // A value counts as numeric when every character is a digit from 0 to 9, so an
                    // empty value also passes.
                    var isNumeric = result.All(c => c >= '0' && c <= '9');

                    // EAN-13 codes, QR codes and any all-digit value are answered with the error
                    // marker instead of their content. Only other values, such as a non-numeric
                    // Data Matrix code, are sent as scanned text.
                    if (format == BarcodeFormat.Ean13 || format == BarcodeFormat.QrCode || isNumeric)
                    {

                        // The send is posted to the MAUI dispatcher instead of being made from the
                        // detector callback.
                        Microsoft.Maui.Controls.Application.Current!.Dispatcher.Dispatch(() =>
                        {
                            WeakReferenceMessenger.Default.Send(new QrCodeFoundMessage(QrCodeScanResponse.ScanErrorMessage.ToString()));
                        });
                        return;
                    }

                    Microsoft.Maui.Controls.Application.Current!.Dispatcher.Dispatch(() =>
                    {
                        WeakReferenceMessenger.Default.Send(new QrCodeFoundMessage(result));
                    });
                }
            }
        }
    }

    public void Release() { }
}
