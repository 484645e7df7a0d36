using System.Diagnostics.CodeAnalysis;
using GarriTix.Views.Components.Menu;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

/// <summary>
/// Represents a page used for navigating through the Menu tabs.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
[SuppressMessage("ReSharper", "UnusedMember.Global")]
[SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling")]
public partial class MyProductsView : BaseContentPage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MyProductsView" /> class.
    /// </summary>
    public MyProductsView()
    {
        // Builds the compiled XAML tree; named elements from the markup are null until this runs,
        // so any setup that touches them belongs after this call.
        InitializeComponent();
    }

    /// <summary>
    /// Hands the flag to the base page constructor only.
    /// </summary>
    protected MyProductsView(bool doNotCallInitializeComponent)
        : base(doNotCallInitializeComponent)
    {
        InitializeComponent();
    }
}
