/*
 * Code-behind for the SharedStyle XAML resource; the constructor loads its markup.
 */
namespace GarriTix.Resources.Theming;

public partial class SharedStyle
{
    public SharedStyle()
    {
        InitializeComponent();
    }
}
