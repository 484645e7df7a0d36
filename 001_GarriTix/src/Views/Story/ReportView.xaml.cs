/*
 * Builds the XAML-defined view and sets the given report view model as its binding context.
 */
using GarriTix.ViewModels.Story;
using Microsoft.Maui.Controls.Shapes;

namespace GarriTix.Views.Story;

public partial class ReportView
{
    public ReportView(ReportViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
