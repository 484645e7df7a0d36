using EvriLia.Maui.Views;

namespace GarriTix.Views.Article;

public partial class ArticleLibraryView : BaseContentPage
{
    public ArticleLibraryView()
    {
        // Loads the XAML; SearchField and ChildMenu stay null until it runs.
        InitializeComponent();
    }
}
