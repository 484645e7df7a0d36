/*
 * Code-behind for a MAUI content view; its constructor builds the XAML-declared layout.
 */
namespace GarriTix.Controls
{
    public partial class UserPostHeaderView : Microsoft.Maui.Controls.ContentView
    {
        public UserPostHeaderView()
        {
            // Must run first, or named XAML elements stay null.
            InitializeComponent();
        }
    }
}
