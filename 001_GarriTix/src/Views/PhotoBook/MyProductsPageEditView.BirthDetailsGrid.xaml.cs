/*
 * Builds the edit panel for a birth-details photobook page in code: a ten-row grid with an
 * add-picture button, a change-template button, four colour swatches and six labelled text
 * entries. Commands, selection strokes and the picture button's title bind to the page's view
 * model, which is found by searching ancestors for a binding context of that type. Entry text
 * binds two-way to paths on whatever binding context each entry inherits. Styles and converters
 * are looked up by key, in the page's resources first and then the application's. CreateEditGrid
 * assembles the panel, and the other helpers each build one piece of it.
 */
using GarriTix.AppResources;
using GarriTix.Constants;
using Microsoft.Maui.Layouts;
using NativeMedia;
using EvriLia.Maui.Views;
using GarriTix.Converters;
using GarriTix.Services.ApiService.Clients.PhotoLabService.Models;
using GarriTix.Services.ApiService.Clients.PhotobookService.Models;
using GarriTix.Services.ApiService.Clients.PhotobookService.Request;
using GarriTix.Services.ApiService.Clients.PhotobookService.Response;
using GarriTix.Services.ApiService.Extensions;
using GarriTix.Services.ApiService.Models;
using GarriTix.Services.ApiService.Requests.PhotoLabService;
using GarriTix.Services.ApiService.Utilities;
using GarriTix.ViewModels.Ads;
using GarriTix.ViewModels.Orders;
using GarriTix.ViewModels.PhotoBook;
using GarriTix.Views.GlobalAssets;
using GarriTix.Views.HomeScreen;
using Microsoft.Maui.Controls;
using SkiaSharp.Views.Maui;
using SkiaSharp;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Enumerators;
using static Microsoft.Maui.Resource;
using static GarriTix.Services.ApiService.Models.PhotobookPagesModels;
using static GarriTix.ViewModels.LocOnOff.LocOnOffViewModel;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.ApplicationModel;
using EvriLia.Shared.Common.Telemetry;
using GarriTix.ViewModels.BasketExperience;
using GarriTix.Models;
using NewRelic.MAUI;
using Microsoft.Maui;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using CommunityToolkit.Maui.Converters;


namespace GarriTix.Views.PhotoBook
{
    public partial class MyProductsPageEditView : BaseContentPage
    {
		public MyProductsPageEditView()
        {
            // The XAML is loaded before a new view model is assigned, so ancestor bindings in the
            // code-built controls can resolve to this context.
            InitializeComponent();

            BindingContext = new MyProductsPageEditViewModel();
        }

        private Grid CreateEditGrid()
        {
            var editGrid = new Grid { StyleId = "EditGrid" };
            // All rows are Auto and size to their content; the controls below fill rows 1 through
            // 9.
            for (var row = 0; row < 10; row++)
                editGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            editGrid.SetValue(VisualElement.StyleProperty, FindResource("PhotobookPageEditGrid"));

            // Both buttons sit in row 1, and Start versus End alignment puts them at opposite
            // edges of that row.
            var addPictureButton = new TmButton { FontIcon = "\uEA04", HorizontalOptions = LayoutOptions.Start };
            Grid.SetRow(addPictureButton, 1);
            addPictureButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleSmallPrimaryTransparent"));
            addPictureButton.SetBinding(TmButton.CommandProperty, CreateViewModelBinding("AddPictureCommand"));
            addPictureButton.SetValue(TmButton.IconFontStyleProperty, FindResource("LabelStyleIconFontSmall"));
            addPictureButton.SetValue(TmButton.IsValidProperty, true);
            // This title is bound to the view model and can change at run time, while the template
            // button's title is a fixed translation set once.
            addPictureButton.SetBinding(TmButton.TitleTextProperty, CreateViewModelBinding("TitleUploadEditImage"));
            editGrid.Children.Add(addPictureButton);

            var changeTemplateButton = new TmButton { FontIcon = "\uEA4D", HorizontalOptions = LayoutOptions.End };
            Grid.SetRow(changeTemplateButton, 1);
            changeTemplateButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleSmallPrimaryTransparent"));
            changeTemplateButton.SetBinding(TmButton.CommandProperty, CreateViewModelBinding("ChangeTemplateCommand"));
            changeTemplateButton.SetValue(TmButton.IconFontStyleProperty, FindResource("LabelStyleIconFontSmall"));
            changeTemplateButton.SetValue(TmButton.IsValidProperty, true);
            changeTemplateButton.SetValue(TmButton.TitleTextProperty, GarriTix.Resources.Translations.AppResources.Change_Template);
            editGrid.Children.Add(changeTemplateButton);

            // The 8-unit top margin adds space between the button row and the design heading.
            var pickDesignLabel = new Label
            {
                Margin = new Thickness(0, 8, 0, 0),
                Text = GarriTix.Resources.Translations.AppResources.Pick_Design
            };
            Grid.SetRow(pickDesignLabel, 2);
            pickDesignLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleBoldMicro"));
            editGrid.Children.Add(pickDesignLabel);

            var colorOptions = new HorizontalStackLayout { Spacing = 8, HorizontalOptions = LayoutOptions.Fill };
            Grid.SetRow(colorOptions, 3);
            // Only the white swatch is given an inner stroke colour; the other three get their
            // stroke from the swatch style alone.
            colorOptions.Children.Add(CreateColorOption("FrameWhiteColor", AppColors.WhiteColor, ColorThemeType.White, AppColors.Beige400Color));
            colorOptions.Children.Add(CreateColorOption("FrameBeigeColor", AppColors.Beige400Color, ColorThemeType.Bege));
            colorOptions.Children.Add(CreateColorOption("FramePurpleColor", AppColors.Primary200Color, ColorThemeType.Purple));
            colorOptions.Children.Add(CreateColorOption("FrameBlackColor", AppColors.BlackColor, ColorThemeType.Black));
            editGrid.Children.Add(colorOptions);

            // The entries bind to generic field names rather than to names that match their
            // labels, so the label-to-property mapping lives only here: name to Title, time to
            // EventTime, place to Text, date to Preamble, weight to ExtraField1, length to
            // ExtraField2.
            editGrid.Children.Add(CreateEntry(4, true,
                GarriTix.Resources.Translations.AppResources.Name,
                GarriTix.Resources.Translations.AppResources.The_Childs_Name,
                "Title", ReturnType.Next));

            editGrid.Children.Add(CreateEntry(5, false,
                GarriTix.Resources.Translations.AppResources.Time_Of_Birth,
                GarriTix.Resources.Translations.AppResources.Time_Of_Birth,
                "EventTime", ReturnType.Next));

            // The place text passes through the converter in both directions of the two-way
            // binding.
            editGrid.Children.Add(CreateEntry(6, true,
                GarriTix.Resources.Translations.AppResources.Place_Of_Birth,
                GarriTix.Resources.Translations.AppResources.Place_Of_Birth,
                "Text", ReturnType.Next, new MultiLineToOneLineStringConverter()));

            editGrid.Children.Add(CreateEntry(7, false,
                GarriTix.Resources.Translations.AppResources.Date_Of_Birth,
                GarriTix.Resources.Translations.AppResources.Date_Of_Birth,
                "Preamble", ReturnType.Next));

            // Weight and length get a unit suffix in addition to their text, lowercased by
            // CreateUnitBinding.
            var weightEntry = CreateEntry(8, true,
                GarriTix.Resources.Translations.AppResources.Birth_Weight,
                GarriTix.Resources.Translations.AppResources.Birth_Weight,
                "ExtraField1", ReturnType.Next);
            weightEntry.SetBinding(TmEntry.UnitTextProperty, CreateUnitBinding(GarriTix.Resources.Translations.AppResources.Gram));
            editGrid.Children.Add(weightEntry);

            // This is the last field, so it uses Done; every earlier entry uses Next.
            var lengthEntry = CreateEntry(9, true,
                GarriTix.Resources.Translations.AppResources.Birth_Lenght,
                GarriTix.Resources.Translations.AppResources.Birth_Lenght,
                "ExtraField2", ReturnType.Done);
            lengthEntry.SetBinding(TmEntry.UnitTextProperty, CreateUnitBinding(GarriTix.Resources.Translations.AppResources.Cm));
            editGrid.Children.Add(lengthEntry);

            return editGrid;
        }

        private Border CreateColorOption(string selectedColorPath, Microsoft.Maui.Graphics.Color background, ColorThemeType colorTheme, Microsoft.Maui.Graphics.Color innerStroke = null)
        {
            var swatch = new Border { BackgroundColor = background };
            if (innerStroke != null)
                swatch.Stroke = innerStroke;
            // The style is applied after Stroke, but a locally set value takes precedence over a
            // style setter, so the white swatch keeps its beige stroke.
            swatch.SetValue(VisualElement.StyleProperty, FindResource("BrivanoPickPageColorBorder"));

            // The theme value travels as the command parameter, so a single
            // ColorThemeChangeCommand serves all four swatches.
            var tap = new TapGestureRecognizer { CommandParameter = colorTheme };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, CreateViewModelBinding("ColorThemeChangeCommand"));
            swatch.GestureRecognizers.Add(tap);

            var frame = new Border();
            // The outer frame's stroke comes from a per-colour view model property, such as
            // FrameWhiteColor. The view model can therefore mark the selected colour by returning
            // a visible stroke for that swatch only.
            frame.SetBinding(Border.StrokeProperty, CreateViewModelBinding(selectedColorPath));
            frame.SetValue(VisualElement.StyleProperty, FindResource("BrivanoPickPageColorSelectedBorder"));
            frame.Content = swatch;
            return frame;
        }

        /// <summary>
        /// Places an entry in the given row and applies the shared entry style, the title and
        /// placeholder, a text keyboard and the return key type.
        /// </summary>
        private TmEntry CreateEntry(int row, bool withMargin, string title, string placeholder, string textPath, ReturnType returnType, IValueConverter textConverter = null)
        {
            var entry = new TmEntry();
            Grid.SetRow(entry, row);
            // Thickness(0, 8) sets 8 units at the top and bottom and none at the sides.
            if (withMargin)
                entry.Margin = new Thickness(0, 8);
            entry.SetValue(TmEntry.ControlStyleProperty, FindResource("EntryDefaultStyle"));
            entry.SetValue(TmEntry.EntryPlaceholderProperty, placeholder);
            entry.SetValue(TmEntry.EntryTitleProperty, title);
            entry.SetValue(TmEntry.KeyboardProperty, Keyboard.Text);
            entry.SetValue(TmEntry.ReturnTypeProperty, returnType);
            // This binding has no explicit source, so it resolves against the entry's inherited
            // binding context, unlike the command bindings, which search for the view model.
            entry.SetBinding(TmEntry.TextProperty, new Binding(textPath, BindingMode.TwoWay, textConverter));
            // Every entry shares one ValidateInputCommand.
            entry.SetBinding(TmEntry.TextChangeCommandProperty, CreateViewModelBinding("ValidateInputCommand"));
            return entry;
        }

        private Binding CreateUnitBinding(string unit)
        {
            // The path "." with the unit string as source makes the string itself the value, and
            // the converter is asked to lowercase it: for example, "CM" is shown as "cm". If the
            // converter key is missing, the cast yields null and the string is shown unchanged.
            return new Binding(".",
                converter: FindResource("TextCaseConverter") as IValueConverter,
                converterParameter: TextCaseType.Lower,
                source: unit);
        }

        private static Binding CreateViewModelBinding(string path)
        {
            // The ancestor search matches the first element up the tree whose BindingContext is a
            // MyProductsPageEditViewModel, so these bindings resolve only once the control sits
            // beneath such an element.
            return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsPageEditViewModel)));
        }

        private object FindResource(string key)
        {
            // Page resources are checked before application resources, so a page-level key
            // overrides an application key of the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Callers pass this null straight into SetValue, so a missing key leaves the control
            // without the style from that key.
            return null;
        }
    }
}
