/*
 * Backs a XAML content view; its constructor only loads the markup-defined layout.
 */
using GarriTix.Services.ApiService.Models;
using System.Windows. Input;

namespace GarriTix.Controls;

public partial class UserPostLikeView : ContentView
{
    public UserPostLikeView()
    {
        InitializeComponent();
    }
}
