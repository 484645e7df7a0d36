/*
 * Edits the front cover of a photobook: the user picks or shoots a photo, a crop result comes back
 * as a message, and the cover is redrawn on a SkiaSharp canvas. The flow runs PickOrShootPhoto,
 * then a TmPhotoCropResultMessage under the PhotoBookPictureMessage token reaches UpdateBitMap.
 * That call stores the bytes, bitmap and crop rectangle on PhotoBookPageCover and invalidates the
 * canvas. OnCanvasViewPaintSurface then renders the page through IPdfGeneratorService and clears
 * the refresh flags. CleanUp must be called to drop the message registration and the paint
 * handler.
 */
using System.Reflection;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using EvriLia.Maui.Messages;
using EvriLia.Shared.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using EvriLia.Maui.Models;
using EvriLia.Maui.Services;
using EvriLia.Shared;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService.Models;

namespace GarriTix.ViewModels.PhotoBook;

public partial class ProductNameTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    /// <summary>
    /// Latest cropped image bytes. While null, Image falls back to the embedded placeholder or the
    /// picked file path.
    /// </summary>
    private byte[]? _byteArray;
    [ObservableProperty] private PhotoBookPageV2 photoBookPageCover = new();
    [ObservableProperty] private FileResult? fileResult;
    private SKCanvasView? skiaCanvasView;
    private readonly IPdfGeneratorService? pdfGeneratorService;
    private readonly IDialogService? dialogService;
    /// <summary>
    /// Decoded bitmap of the latest crop, handed to GeneratePage as the image to draw.
    /// </summary>
    private SKBitmap? _imageNotSaved;
    public int TemplateType { get; set; }
    public string TemplateName { get; set; }
    
    /// <summary>
    /// Each read of this property builds a new Command instance.
    /// </summary>
    public ICommand AddPictureCommand => new Command(async () => 
        await PickOrShootPhoto());
    
    public SKCanvasView? SkiaCanvasView
    {
        get => skiaCanvasView;
        // Every non-null assignment attaches the paint handler. CleanUp detaches it only from the
        // view held when CleanUp runs.
        set
        {
            SetProperty(ref skiaCanvasView, value);
            if (skiaCanvasView != null)
                skiaCanvasView.PaintSurface += OnCanvasViewPaintSurface;
        }
    }
        
    private SKBitmap? ImageNotSaved
    {
        get => _imageNotSaved;
        set => SetProperty(ref _imageNotSaved, value);
    }
    
    public ProductNameTemplateModel() 
    {
        pdfGeneratorService = ServiceHelper.GetService<IPdfGeneratorService>();
        dialogService = ServiceHelper.GetService<IDialogService>();

        TemplateType = 4;
        TemplateName = GetType().Name;
        
        // Replaces the page made by the field initializer with a front cover: page 1, square
        // format, empty title and white theme.
        PhotoBookPageCover = new PhotoBookPageV2()
        {
            PageTemplateType = PageTemplateType.CoverFront,
            PageNumber = 1,
            ImageFormatType = ImageFormatType.Square,
            Title = "",
            ColorThemeType = ColorThemeType.White
        };

        // The token means only crop results sent under PhotoBookPictureMessage reach UpdateBitMap.
        // CleanUp unregisters with the same token.
        WeakReferenceMessenger.Default.Register<TmPhotoCropResultMessage, string>(
            this, nameof(ImageCropMessageType.PhotoBookPictureMessage), (_, m) => UpdateBitMap(m.Value));
    }
    
    private async Task PickOrShootPhoto() => await pdfGeneratorService.PickOrShootPhoto(
        PhotoBookPageCover, FileResult, false, ProductType.Photobook);

    /// <summary>
    /// The handler is async void, so the paint callback returns before GeneratePage finishes.
    /// GeneratePage yields a pair: a success flag and a message.
    /// </summary>
    private async void OnCanvasViewPaintSurface(object? sender, SKPaintSurfaceEventArgs args)
    {
        Console.WriteLine("OnCanvasViewPaintSurface");
        var canvas = args.Surface.Canvas;
        
        var generatePageResult = await pdfGeneratorService.GeneratePage(PhotoBookPageCover, canvas, ImageNotSaved,
            new BookTemplateTypeMetaData(ProductType.Photobook, PrintSize.Standard, false));
            
        if (!generatePageResult.Item1)
        {
            // The exact message text selects the case. That one adjustment message gets an alert
            // offering to edit the picture, and any other failure is shown as a toast.
            if (generatePageResult.Item2 == AppResources.The_Selection_Of_The_Sub_Surface_Of_The_Image_And_More)
                await dialogService.ShowAlertAsync(AppResources.The_Selection_Of_The_Sub_Surface_Of_The_Image_And_More,
                    AppResources.The_Image_Needs_To_Be_Adjusted, AppResources.Edit_Picture);
            else
                dialogService.ShowToast(generatePageResult.Item2, 3);
            PhotoBookPageCover.CanvasRenderIsValid = false;
        }
        else
            PhotoBookPageCover.CanvasRenderIsValid = true;
        
        // The refresh flags are cleared after every paint whether it succeeded or not.
        // UpdateBitMap sets RefreshType back to All on the next crop.
        PhotoBookPageCover.RefreshCanvas = false;
        PhotoBookPageCover.RefreshType = RefreshCanvasContentType.None;
    }
    
    public void CleanUp()
    {
        WeakReferenceMessenger.Default.Unregister<TmPhotoCropResultMessage, string>(
            this, nameof(ImageCropMessageType.PhotoBookPictureMessage));
        
        if (skiaCanvasView != null)
            skiaCanvasView.PaintSurface -= OnCanvasViewPaintSurface;
    }
    
    /// <summary>
    /// The image data (bytes, file and bitmap) is replaced only when ImageChanged is set. Size,
    /// crop edges and format are copied every time, so a pure re-crop keeps the old bitmap with new
    /// bounds. Any exception returns false and leaves the fields assigned so far in place.
    /// </summary>
    private bool UpdateBitMap(PhotoCropResult result)
    {
        try
        {
            var dialogService = ServiceHelper.GetService<IDialogService>();
            // The progress indicator is disposed once this block ends, so it covers only the
            // decode, not the page update.
            using (dialogService.GetProgress(AppResources.Please_Wait))
            {
                if (result.ImageChanged)
                {
                    _byteArray = result.ByteArray;
                    FileResult = result.FileResult;
                    ImageNotSaved = SKBitmap.Decode(result.ByteArray);
                }
            }
            
            PhotoBookPageCover.BaseImageWidth = result.Width;
            PhotoBookPageCover.BaseImageHeight = result.Height;
            PhotoBookPageCover.CropLeft = result.Left;
            PhotoBookPageCover.CropTop = result.Top;
            PhotoBookPageCover.CropRight = result.Right;
            PhotoBookPageCover.CropBottom = result.Bottom;
            PhotoBookPageCover.ImageFormatType = result.ImageFormat;
                
            PhotoBookPageCover.RefreshType = RefreshCanvasContentType.All;
            // Both properties are computed, so they need explicit change notifications after the
            // bytes and file change.
            OnPropertyChanged(nameof(TitleUploadEditImage));
            OnPropertyChanged(nameof(Image));
            // The redraw request is marshalled to the main thread, whatever thread delivered the
            // message.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                SkiaCanvasView?.InvalidateSurface();
            });

            PhotoBookPageCover.IsChanged = true;
                
            return true;
        }
        catch
        {
            return false;
        }
    }
    
    /// <summary>
    /// The label is Choose_Picture only when the cover has no ImageCacheName and no file was
    /// picked. For example, after a crop sets FileResult, the label becomes Edit_Picture.
    /// </summary>
    public string TitleUploadEditImage
    {
        get
        {
            if (string.IsNullOrEmpty(PhotoBookPageCover.ImageCacheName) && FileResult == null)
                return AppResources.Choose_Picture;
            return AppResources.Edit_Picture;
        }
    }
    
    /// <summary>
    /// Cropped bytes take priority. Without them, a front cover shows the embedded placeholder, and
    /// any other page type uses the picked file path.
    /// </summary>
    public ImageSource? Image
    {
        get
        {
            if (_byteArray == null)
            {
                Stream? stream = null;
                
                if (PhotoBookPageCover.PageTemplateType == PageTemplateType.CoverFront)
                {
                    var assembly = GetType().GetTypeInfo().Assembly;
                    // The resource name starts with the assembly name. GetManifestResourceStream
                    // returns null when no resource matches.
                    stream = assembly.GetManifestResourceStream($"{assembly.GetName().Name}.Resources.EmbeddedImages.photopage_empty_coverfront.jpeg");
                    return ImageSource.FromStream(() => stream);
                }
            }
            else
            {
                Stream? stream = new MemoryStream(_byteArray);
                return ImageSource.FromStream(() => stream);
            }
            // The string path converts implicitly to an ImageSource. The result is null when no
            // file was picked.
            return FileResult?.FullPath;
        }
    }
}
