/*
 * Page that builds its XAML layout and takes its data from the article view model passed in.
 */
using GarriTix.ViewModels.Article;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Article;

public partial class ArticleView : BaseContentPage
{
    public ArticleView(ArticleViewModel vm)
    {
        InitializeComponent();
        // Elements created by InitializeComponent inherit this context for their bindings.
        BindingContext = vm;
    }
}
