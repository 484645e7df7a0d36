/*
 * Displays one membership level and opens its link when tapped. A parent sets MembershipLevel, and
 * the inner content binds to this view, so the XAML can reach MembershipLevel and LinkTapCommand.
 */
using System.Windows.Input;
using GarriTix.Services.ApiService.Models;

namespace GarriTix.Controls;

public partial class MebershipLevelsView : BaseContentView
{
    public static readonly BindableProperty MembershipLevelProperty = BindableProperty.Create(
        nameof(MembershipLevel), typeof(MembershipLevelResponse), typeof(MebershipLevelsView), null, BindingMode.OneWay);

    public MebershipLevelsView()
    {
        InitializeComponent();
        // Points inner bindings at this view instead of any context inherited from the parent
        // page.
        Content.BindingContext = this;
    }

    public MembershipLevelResponse MembershipLevel
    {
        get => (MembershipLevelResponse)GetValue(MembershipLevelProperty);
        set => SetValue(MembershipLevelProperty, value);
    }

    public ICommand LinkTapCommand => new Command(async () => await OpenLinkCommand()); 

    private async Task OpenLinkCommand()
    {
        // A tap with no level, or with a null or empty link, does nothing.
        if (MembershipLevel != null && !string.IsNullOrEmpty(MembershipLevel.Link))
        {
            await Launcher.OpenAsync(new Uri(MembershipLevel.Link));
        }
    }
}
