using GarriTix.ViewModels.Article;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Article;

public partial class ArticleLibraryView : BaseContentPage
{
    public ArticleLibraryView(ArticleLibraryViewModel vm)
    {
        // Loads the XAML; SearchField and ChildMenu stay null until it runs.
        InitializeComponent();
        BindingContext = vm;
    }
}
