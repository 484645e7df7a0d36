/*
 * Code-behind for a ContentView whose only code here loads its XAML through InitializeComponent.
 */
using GarriTix.ViewModels.Story;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Controls;

namespace GarriTix.Controls
{
    public partial class UserPostTextView : ContentView 
    {
        public UserPostTextView()
        {
            InitializeComponent();
        }
    }
}
