/*
 * Shows the family page, resolves its view model from the app's service provider and sets it as
 * binding context. A static DataTemplate builds each child row in code. Tapping a row runs the
 * page view model's edit command with that row's child item. Each row shows a profile image, a
 * bound name and birth-date caption, an edit glyph and a bottom separator, styled from application
 * resources looked up per row.
 */
namespace GarriTix.Views.Settings;

using GarriTix.ViewModels.Settings;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Shapes;


using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MyFamilyView : BaseContentPage
{
    public MyFamilyView()
    {
        InitializeComponent();
        // GetService returns null when the view model isn't registered, which leaves the page
        // without a binding context.
        var vm = App.ServiceProvider.GetService<MyFamilyViewModel>();

        BindingContext = vm;
    }

    /// <summary>
    /// Static, so every page instance shares one template; its factory runs for each row the list
    /// creates.
    /// </summary>
    public static DataTemplate ChildItemTemplate { get; } = new DataTemplate(CreateChildItem);

    /// <summary>
    /// Reads the application-wide dictionary, whose indexer throws when the key is missing.
    /// </summary>
    private static object GetResource(string key) => Application.Current.Resources[key];

    private static View CreateChildItem()
    {
        // The 96-unit row holds the content; the 1-unit row holds only the separator.
        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(96d)),
                new RowDefinition(new GridLength(1d))
            }
        };
        grid.SetValue(VisualElement.StyleProperty, GetResource("ExistingStateGridStyle"));

        var tap = new TapGestureRecognizer();
        // The row's binding context is the child item, so the command is found on the nearest
        // ancestor whose binding context is a MyFamilyViewModel.
        tap.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding("EditChildCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyFamilyViewModel))));
        // Binding to "." passes the child item itself to the edit command.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        grid.GestureRecognizers.Add(tap);

        var profileImage = new TmProfileImageView();
        profileImage.SetValue(TmProfileImageView.FontImageProperty, "\uEA18");
        profileImage.SetValue(TmProfileImageView.ImageSizeProperty, 51);
        profileImage.SetBinding(TmProfileImageView.ImageSourceProperty, new Binding("ProfileImageUrl"));
        profileImage.SetValue(TmProfileImageView.ControlStyleProperty, GetResource("ProfileImageDefaultStyle"));
        grid.Children.Add(profileImage);

        var textStack = new VerticalStackLayout();
        Grid.SetColumn(textStack, 1);
        textStack.SetValue(VisualElement.StyleProperty, GetResource("StackStyle"));

        var nameLabel = new Label
        {
            Margin = new Thickness(0d),
            LineHeight = 1d
        };
        nameLabel.SetValue(VisualElement.StyleProperty, GetResource("LabelStyleBoldMedium"));
        nameLabel.SetBinding(Label.TextProperty, new Binding("ChildName"));
        textStack.Children.Add(nameLabel);

        var birthDateLabel = new Label
        {
            Margin = new Thickness(0d)
        };
        birthDateLabel.SetValue(VisualElement.StyleProperty, GetResource("LabelStyleNormalSmall"));
        birthDateLabel.SetBinding(Label.TextProperty, new Binding("BirthDateCaption"));
        textStack.Children.Add(birthDateLabel);

        grid.Children.Add(textStack);

        // Input-transparent, so taps on the icon fall through to the grid's recognizer.
        var editIcon = new Label
        {
            InputTransparent = true,
            HeightRequest = 30d,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            TextColor = AppColors.Primary500Color
        };
        Grid.SetColumn(editIcon, 2);
        editIcon.SetValue(VisualElement.StyleProperty, GetResource("LabelStyleIconFontMedium"));
        editIcon.Text = "\uEA4F";
        editIcon.VerticalOptions = LayoutOptions.Center;
        editIcon.WidthRequest = 50d;
        grid.Children.Add(editIcon);

        var separator = new BoxView
        {
            BackgroundColor = AppColors.Gray200Color,
            HeightRequest = 1d
        };
        // Sits alone in the thin second row, spanning the columns under the content.
        Grid.SetRow(separator, 1);
        Grid.SetColumnSpan(separator, 4);
        grid.Children.Add(separator);

        return grid;
    }
}
