/*
 * Builds the item template for the stages list, where each bound section shows either a text
 * header or a card prompting the user to add a pregnancy or child. The section's
 * AddPregnancyOrChildSection flag picks the layout: an inverted-bool converter shows the header
 * only when the flag is false, and the card is shown only when it is true. Styles and converters
 * come from GetStaticResource, which looks in page resources and then application resources.
 */
using CommunityToolkit.Maui.Converters;
using GarriTix.Extensions;
using GarriTix.Resources.Translations;
using GarriTix.Services.Info;
using GarriTix.ViewModels.Stage;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Stage;

public partial class StagesView : BaseContentPage
{
    private DataTemplate CreateSectionTemplate()
    {
        // The factory runs once for each realized item, so every section gets its own set of views
        // bound to that item's context.
        return new DataTemplate(() =>
        {
            var rootGrid = new Grid();

            var sectionHeaderGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };
            // The top margin comes from the item, so each section can set its own spacing above
            // the header.
            sectionHeaderGrid.SetBinding(View.MarginProperty, new Binding("SectionTopMargin"));
            // The header hides when the section is the add prompt, so only one of the header and
            // the card is visible for a given item.
            sectionHeaderGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("AddPregnancyOrChildSection",
                    converter: (IValueConverter)GetStaticResource("InvertedBoolConverter")));

            var subTitleLabel = new Label
            {
                Style = (Style)GetStaticResource("LabelStyleBoldSmall"),
                TextColor = AppColors.Primary500Color
            };
            subTitleLabel.SetBinding(Label.TextProperty, new Binding("SectionSubTitle"));
            sectionHeaderGrid.Children.Add(subTitleLabel);

            var titleLabel = new Label
            {
                Margin = new Thickness(0d)
            };
            // The three header rows are stacked in order: subtitle in row 0, title in row 1, text
            // in row 2.
            Grid.SetRow(titleLabel, 1);
            // The title is hidden when SectionTitle is null or empty.
            titleLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("SectionTitle", converter: new IsStringNotNullOrEmptyConverter()));
            titleLabel.Style = (Style)GetStaticResource("LabelStyleBabyXLarge");
            titleLabel.SetBinding(Label.TextProperty, new Binding("SectionTitle"));
            sectionHeaderGrid.Children.Add(titleLabel);

            var textLabel = new Label
            {
                TextColor = AppColors.Gray900Color,
                Style = (Style)GetStaticResource("LabelStyleNormalMedium")
            };
            Grid.SetRow(textLabel, 2);
            textLabel.SetBinding(Label.TextProperty, new Binding("SectionText"));
            sectionHeaderGrid.Children.Add(textLabel);

            rootGrid.Children.Add(sectionHeaderGrid);

            var addPregnancyOrChildBorder = new Border();
            addPregnancyOrChildBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("AddPregnancyOrChildSection"));
            addPregnancyOrChildBorder.Style = (Style)GetStaticResource("Primary200RoundCornerBorderStyle");
            addPregnancyOrChildBorder.Margin = new Thickness(0d, 16d, 0d, 0d);

            // The star rows above and below take equal shares of the leftover space within the
            // fixed 210 height, which centres the label and button vertically.
            var addPregnancyOrChildGrid = new Grid
            {
                HeightRequest = 210d,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)
                }
            };

            var addPregnancyOrChildLabel = new Label
            {
                Margin = new Thickness(30d, 0d, 30d, 20d),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetStaticResource("LabelStyleBoldMediumPrimary500"),
                Text = AppResources.Add_Pregnancy_Or_Child_And_Get_Personalized_Content_In_The_GarriTix
            };
            Grid.SetRow(addPregnancyOrChildLabel, 1);
            addPregnancyOrChildGrid.Children.Add(addPregnancyOrChildLabel);

            var addPregnancyOrChildButton = new TmButton();
            Grid.SetRow(addPregnancyOrChildButton, 2);
            addPregnancyOrChildButton.SetValue(TmButton.ControlStyleProperty, GetStaticResource("ButtonStyleLargePrimary"));
            // The item's own context does not hold this command, so the binding walks up to the
            // nearest ancestor whose binding context is a StagesViewModel.
            addPregnancyOrChildButton.SetBinding(TmButton.CommandProperty,
                new Binding("AddPregnancyOrChildCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StagesViewModel))));
            addPregnancyOrChildButton.HorizontalOptions = LayoutOptions.Center;
            addPregnancyOrChildButton.SetValue(TmButton.TitleTextProperty, AppResources.Add_Pregnancy_Or_Child);
            addPregnancyOrChildButton.VerticalOptions = LayoutOptions.Start;
            addPregnancyOrChildGrid.Children.Add(addPregnancyOrChildButton);

            addPregnancyOrChildBorder.Content = addPregnancyOrChildGrid;
            rootGrid.Children.Add(addPregnancyOrChildBorder);

            return rootGrid;
        });
    }

    /// <summary>
    /// Page resources are checked first, so a page-level key with the same name wins over an
    /// application-level one.
    /// </summary>
    private object GetStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        // If Application.Current is null, the comparison is false and null is returned, the same
        // result as a missing key.
        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }
}
