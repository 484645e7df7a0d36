using GarriTix.Resources.Helper;
using GarriTix.ViewModels.Authentication;
using GarriTix.ViewModels.PhotoBook;
using GarriTix.Views.CustomTemplates;
using GarriTix.Views.Club;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.UserControls;
using EvriLia.Maui.Views;
using GarriTix.ViewModels.MyClub;
using GarriTix.ViewModels.StoryAdmin;
using GarriTix.Resources.Translations;
using GarriTix.Functions;
using EvriLia.Maui.Functions;
using Sharpnado.CollectionView.Models;
using GarriTix.Resources.Theming;
using GarriTix.ViewModels.StoryAdmin.SingleStory.StoryCreationPartial;
using GarriTix.ViewModels.Finance;
using GarriTix.ViewModels.PhotoBook.CardView;
using GarriTix.ViewModels.PhotoBook.MyProductsPartial;

namespace GarriTix.Views.PhotoBook;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MyProductsCreateTemplateView : TemplateBaseContentPage
{

}
