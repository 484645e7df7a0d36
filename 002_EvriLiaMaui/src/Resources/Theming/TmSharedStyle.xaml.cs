/*
 * Code-behind whose constructor loads the resource dictionary's XAML-defined entries through
 * InitializeComponent.
 */
namespace EvriLia.Maui.Resources.Theming
{
    public partial class TmSharedStyle : ResourceDictionary
    {
        public TmSharedStyle()
        {
            InitializeComponent();
        }
    }
}
