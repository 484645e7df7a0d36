/*
 * Code-behind for a XAML view whose constructor only loads its markup.
 */
using GarriTix.ViewModels.MyFriends;

namespace GarriTix.Views.MyFriends;

public partial class MyFriendsView
{
    public MyFriendsView()
    {
        InitializeComponent();
    }
}
