/*
 * Friends page built the same way: compiled XAML first, then the constructor's view model as
 * binding context.
 */
namespace GarriTix.Views.MyFriends;

using GarriTix.ViewModels.MyFriends;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Views;
using EvriLia.Maui.Resources.Theming;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MyFriendsView: BaseContentPage
{
    public MyFriendsView(MyFriendsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        // Status bar takes the theme's page background colour.
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
