/*
 * Binds the injected PdfViewModel, hands it this page's PdfViewer control, and sets the status bar
 * color.
 */
using EvriLia.Maui.ViewModels;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Resources.Translations;

namespace EvriLia.Maui.Views;

public partial class PdfView : BaseContentPage
{

    public PdfView(PdfViewModel vm)
    {
        // Runs first because it creates PdfViewer, which the view model receives two lines below.
        InitializeComponent();

        BindingContext = vm;
        ((PdfViewModel)BindingContext).PdfViewer = PdfViewer;
        
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }

}
