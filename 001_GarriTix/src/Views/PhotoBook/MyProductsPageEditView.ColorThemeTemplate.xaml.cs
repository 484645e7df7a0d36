/*
 * Builds, in code, the data template for editing a photobook page: a five-row grid holding a
 * change-template button, a design label, a row of four colour swatches, a heading entry and a
 * text editor. Plain bindings such as Title and Text resolve against the templated item, while
 * commands and swatch strokes go through CreateViewModelBinding to the ancestor
 * MyProductsPageEditViewModel. Styles come from FindResource, which checks page resources before
 * application resources.
 */
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.PhotoBook;
using GarriTix.Views.Photobooks.Components;
using Microsoft.Maui.Layouts;
using System.Windows.Input;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsPageEditView : BaseContentPage
{
	public MyProductsPageEditView()
	{
		InitializeComponent();
	}

	private DataTemplate CreatePageEditTemplate()
	{
		// The factory runs once per templated item, so each item gets its own control tree and
		// bindings.
		return new DataTemplate(() =>
		{
			var editGrid = new Grid
			{
				StyleId = "EditGrid",
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto))
			};
			// If the key is not found, the as-cast yields null and the grid keeps its default
			// style.
			editGrid.Style = FindResource("PhotobookPageEditGrid") as Style;

			var changeTemplateButton = new TmButton
			{
				Margin = new Thickness(0),
				FontIcon = "\uEA4D",
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(changeTemplateButton, 0);
			changeTemplateButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleSmallPrimaryTransparent"));
			// This binds to the ancestor view model, not to the item, so one command serves every
			// item.
			changeTemplateButton.SetBinding(TmButton.CommandProperty, CreateViewModelBinding("ChangeTemplateCommand"));
			changeTemplateButton.SetValue(TmButton.IconFontStyleProperty, FindResource("LabelStyleIconFontSmall"));
			changeTemplateButton.SetValue(TmButton.IsValidProperty, true);
			changeTemplateButton.SetValue(TmButton.TitleTextProperty, AppResources.Change_Template);
			editGrid.Children.Add(changeTemplateButton);

			var pickDesignLabel = new Label
			{
				Margin = new Thickness(0, 8, 0, 0),
				Text = AppResources.Pick_Design
			};
			Grid.SetRow(pickDesignLabel, 1);
			pickDesignLabel.Style = FindResource("LabelStyleBoldMicro") as Style;
			editGrid.Children.Add(pickDesignLabel);

			var colorOptions = new HorizontalStackLayout
			{
				Spacing = 8,
				HorizontalOptions = LayoutOptions.Fill
			};
			Grid.SetRow(colorOptions, 2);
			// Only the white swatch passes an inner stroke, giving it an outline against a light
			// background.
			colorOptions.Children.Add(CreateColorOption("FrameWhiteColor", AppColors.WhiteColor, ColorThemeType.White, AppColors.Beige400Color));
			colorOptions.Children.Add(CreateColorOption("FrameBeigeColor", AppColors.Beige400Color, ColorThemeType.Bege));
			colorOptions.Children.Add(CreateColorOption("FramePurpleColor", AppColors.Primary200Color, ColorThemeType.Purple));
			colorOptions.Children.Add(CreateColorOption("FrameBlackColor", AppColors.BlackColor, ColorThemeType.Black));
			editGrid.Children.Add(colorOptions);

			var headingEntry = new TmEntry();
			Grid.SetRow(headingEntry, 3);
			headingEntry.SetValue(TmEntry.ControlStyleProperty, FindResource("EntryDefaultStyle"));
			headingEntry.SetValue(TmEntry.EntryTitleProperty, AppResources.Heading);
			headingEntry.SetValue(TmEntry.KeyboardProperty, Keyboard.Text);
			headingEntry.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
			// TwoWay writes the user's edits back to the item's Title property.
			headingEntry.SetBinding(TmEntry.TextProperty, new Binding("Title", BindingMode.TwoWay));
			// The entry and the editor both bind to ValidateInputCommand, so a change to either
			// text triggers validation.
			headingEntry.SetBinding(TmEntry.TextChangeCommandProperty, CreateViewModelBinding("ValidateInputCommand"));
			editGrid.Children.Add(headingEntry);

			var textEditor = new TmEditor
			{
				HeightRequest = 600
			};
			Grid.SetRow(textEditor, 4);
			textEditor.SetValue(TmEditor.ControlStyleProperty, FindResource("EditorDefaultStyle"));
			textEditor.SetValue(TmEditor.EntryPlaceholderProperty, "");
			textEditor.SetValue(TmEditor.EntryTitleProperty, AppResources.Text);
			textEditor.SetValue(TmEditor.KeyboardProperty, Keyboard.Text);
			textEditor.SetBinding(TmEditor.TextProperty, new Binding("Text", BindingMode.TwoWay));
			textEditor.SetBinding(TmEditor.TextChangeCommandProperty, CreateViewModelBinding("ValidateInputCommand"));
			editGrid.Children.Add(textEditor);

			return editGrid;
		});
	}

	/// <summary>
	/// Wraps a filled swatch in a selection border whose stroke follows the view-model property
	/// named by strokePath. For example, tapping the black swatch runs ColorThemeChangeCommand with
	/// ColorThemeType.Black, and the FrameBlackColor property then sets that swatch's outline.
	/// </summary>
	private View CreateColorOption(string strokePath, Color backgroundColor, ColorThemeType colorTheme, Color? innerStroke = null)
	{
		var selectionBorder = new Border();
		selectionBorder.SetBinding(Border.StrokeProperty, CreateViewModelBinding(strokePath));
		selectionBorder.Style = FindResource("BrivanoPickPageColorSelectedBorder") as Style;

		var colorBorder = new Border
		{
			BackgroundColor = backgroundColor
		};
		// With a null innerStroke, no stroke is set here and the swatch keeps whatever its style
		// supplies.
		if (innerStroke != null)
		{
			colorBorder.Stroke = new SolidColorBrush(innerStroke);
		}
		colorBorder.Style = FindResource("BrivanoPickPageColorBorder") as Style;

		var tapGesture = new TapGestureRecognizer
		{
			CommandParameter = colorTheme
		};
		tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, CreateViewModelBinding("ColorThemeChangeCommand"));
		colorBorder.GestureRecognizers.Add(tapGesture);

		selectionBorder.Content = colorBorder;
		return selectionBorder;
	}

	private static Binding CreateViewModelBinding(string path)
	{
		// FindAncestorBindingContext walks up the visual tree to the first ancestor whose
		// BindingContext is a MyProductsPageEditViewModel.
		return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsPageEditViewModel)));
	}

	private object FindResource(string key)
	{
		// Page-level resources take precedence over application resources with the same key.
		if (Resources.TryGetValue(key, out var value))
		{
			return value;
		}

		// Returns null when the key exists in neither dictionary or no application is running.
		return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) ? value : null;
	}
}
