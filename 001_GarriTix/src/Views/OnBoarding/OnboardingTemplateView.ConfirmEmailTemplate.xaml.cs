/*
 * Builds the email-confirmation step of onboarding as a DataTemplate that lays out an image and
 * four centered labels in a seven-row grid, with star rows above and below to center the content
 * vertically. Each style is looked up by key, first in the page's resources and then in the
 * application's. The email text is bound to the nearest ancestor whose binding context is an
 * OnboardingTemplateViewModel.
 */
namespace GarriTix.Views.OnBoarding;

using EvriLia.Shared.Enums;

using EvriLia.Maui.Views;

using GarriTix.Resources.Translations;
using GarriTix.ViewModels.OnBoarding;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class OnboardingTemplateView : TemplateBaseContentPage
{
    private DataTemplate CreateConfirmEmailTemplate()
    {
        // The factory runs each time the template is instantiated, so every use gets its own
        // controls.
        return new DataTemplate(() =>
        {
            // Rows 0 and 6 share the leftover space, row 1 is a fixed 140 units for the image, and
            // rows 2 to 5 size to their labels.
            var grid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Star) },
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(140)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                },
                Style = FindStyle("GridOnboardingTemplateStyleBase"),
            };

            var image = new Image
            {
                Source = ImageSource.FromFile("phone_dots"),
            };
            Grid.SetRow(image, 1);
            grid.Children.Add(image);

            var titleLabel = new Label
            {
                Margin = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStyle("LabelStyleBoldLarge"),
                Text = AppResources.Confirm_Your_Email_Address,
            };
            Grid.SetRow(titleLabel, 2);
            grid.Children.Add(titleLabel);

            var almostReadyLabel = new Label
            {
                Margin = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStyle("LabelStyleNormalMedium"),
                Text = AppResources.Your_Account_In_The_GarriTix_Almost_Ready_And_More,
            };
            Grid.SetRow(almostReadyLabel, 3);
            grid.Children.Add(almostReadyLabel);

            var sentToLabel = new Label
            {
                Margin = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStyle("LabelStyleNormalMedium"),
                Text = AppResources.A_Verification_Email_Has_Been_Sent_To,
            };
            Grid.SetRow(sentToLabel, 4);
            grid.Children.Add(sentToLabel);

            var emailLabel = new Label
            {
                Margin = new Thickness(0, -8, 0, 8),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStyle("LabelStyleBoldMedium"),
            };
            // The path resolves only once the template sits under an element whose context is that
            // view model; until then the label stays empty.
            emailLabel.SetBinding(Label.TextProperty, new Binding(
                "BrivanoUser.Email",
                source: new RelativeBindingSource(
                    RelativeBindingSourceMode.FindAncestorBindingContext,
                    typeof(OnboardingTemplateViewModel))));
            Grid.SetRow(emailLabel, 5);
            grid.Children.Add(emailLabel);

            return grid;
        });
    }

    private Style FindStyle(string key)
    {
        // The page's resources win over the application's for the same key.
        if (Resources.TryGetValue(key, out var value))
        {
            // A value that is not a Style becomes null rather than throwing.
            return value as Style;
        }

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value as Style;
        }

        return null;
    }
}
