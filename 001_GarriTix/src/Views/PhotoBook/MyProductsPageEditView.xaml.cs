/*
 * Builds the photo-book page editor. It hands its SkiaCanvasView and RangeMenu controls to the
 * view model, then adds a "Pick Design" label and a row of four colour swatches to rows 5 and 6 of
 * EditGrid. Each swatch's outer stroke and tap command bind to the view model, which tracks and
 * changes the chosen theme. The page also listens for scroll messages naming it and scrolls its
 * ScrollView to the top.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using System.Runtime.InteropServices;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Views;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using GarriTix.ViewModels.PhotoBook;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using CommunityToolkit.Mvvm.Messaging;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsPageEditView : EvriLia.Maui.Views.BaseContentPage
{
	public MyProductsPageEditView(MyProductsPageEditViewModel vm)
	{
		InitializeComponent();
		this.BindingContext = vm;
		this.StatusbarBackgroundColor = EvriLia.Maui.Resources.Theming.AppColors.PageBackgroundColor;
		// Skips the control handover when the constructor was given a null view model.
		if (((this.BindingContext) != null))
		{
			((((GarriTix.ViewModels.PhotoBook.MyProductsPageEditViewModel)((this.BindingContext))))!.SkiaCanvasView) = SkiaCanvasView;
			((((GarriTix.ViewModels.PhotoBook.MyProductsPageEditViewModel)((this.BindingContext))))!.RangeMenu) = RangeMenu;
		}
		// The page's colour themes (Pick Design), below the illustration and theme rows; name tags, with one page, take their theme from those rows.
		var pickDesignLabel = new Label { Margin = new Thickness(0, 8, 0, 0), Text = AppResources.Pick_Design };
		Grid.SetRow(pickDesignLabel, 5);
		Grid.SetColumnSpan(pickDesignLabel, 3);
		pickDesignLabel.Style = FindResource("LabelStyleBoldMicro") as Style;
		var colorOptions = new HorizontalStackLayout { Spacing = 8, HorizontalOptions = LayoutOptions.Fill };
		Grid.SetRow(colorOptions, 6);
		Grid.SetColumnSpan(colorOptions, 3);
		// Only the white swatch passes an inner stroke, so it gets a beige outline.
		colorOptions.Children.Add(CreateColorOption("FrameWhiteColor", AppColors.WhiteColor, ColorThemeType.White, AppColors.Beige400Color));
		colorOptions.Children.Add(CreateColorOption("FrameBeigeColor", AppColors.Beige400Color, ColorThemeType.Bege));
		colorOptions.Children.Add(CreateColorOption("FramePurpleColor", AppColors.Primary200Color, ColorThemeType.Purple));
		colorOptions.Children.Add(CreateColorOption("FrameBlackColor", AppColors.BlackColor, ColorThemeType.Black));
		foreach (var row in new View[] { pickDesignLabel, colorOptions })
		{
			// Both added rows show only while the view model's ShowRangeMenu is true.
			row.SetBinding(VisualElement.IsVisibleProperty, CreateViewModelBinding(nameof(MyProductsPageEditViewModel.ShowRangeMenu)));
			EditGrid.Children.Add(row);
		}
		// Registration goes through the weak-reference messenger, so it does not by itself keep
		// the page alive.
		CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<EvriLia.Maui.Messages.TmScrollMessage>(CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default, this, new CommunityToolkit.Mvvm.Messaging.MessageHandler<object, EvriLia.Maui.Messages.TmScrollMessage>(async (_, m) =>
		{
			// Acts only on messages whose view name is this page's and whose ScrollTop flag is
			// set. The animation flag comes from the same instruction.
			if (((((CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<EvriLia.Maui.Messages.ScrollInstruction>)((object)m)).Value.ViewName == "MyProductsPageEditView") && (((CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<EvriLia.Maui.Messages.ScrollInstruction>)((object)m)).Value.ScrollTop)))
			{
				await this.ScrollView.ScrollToAsync(0, 0, ((CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<EvriLia.Maui.Messages.ScrollInstruction>)((object)m)).Value.ScrollAnimate);
			}
		}));
	}

	private View CreateColorOption(string strokePath, Color backgroundColor, ColorThemeType colorTheme, Color? innerStroke = null)
	{
		var selectionBorder = new Border();
		// strokePath names a view-model property, such as FrameWhiteColor, whose brush outlines
		// this swatch, typically to mark it as selected.
		selectionBorder.SetBinding(Border.StrokeProperty, CreateViewModelBinding(strokePath));
		selectionBorder.Style = FindResource("BrivanoPickPageColorSelectedBorder") as Style;

		var colorBorder = new Border
		{
			BackgroundColor = backgroundColor
		};
		if (innerStroke != null)
		{
			colorBorder.Stroke = new SolidColorBrush(innerStroke);
		}
		colorBorder.Style = FindResource("BrivanoPickPageColorBorder") as Style;

		var tapGesture = new TapGestureRecognizer
		{
			CommandParameter = colorTheme
		};
		// A tap runs ColorThemeChangeCommand with this swatch's ColorThemeType as its parameter.
		tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, CreateViewModelBinding("ColorThemeChangeCommand"));
		colorBorder.GestureRecognizers.Add(tapGesture);

		// The swatch is named by its theme, as a tester finds it.
		colorBorder.AutomationId = colorTheme.ToString();
		selectionBorder.Content = colorBorder;
		return selectionBorder;
	}

	private static Binding CreateViewModelBinding(string path)
	{
		// The source is the nearest ancestor whose BindingContext is a
		// MyProductsPageEditViewModel, so the binding resolves only once the element sits in the
		// page's tree.
		return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsPageEditViewModel)));
	}

	/// <summary>
	/// Looks in the page's resources first and then in the application's resources. If neither has
	/// the key, it returns null, and the "as Style" casts leave Style unset.
	/// </summary>
	private object FindResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
		{
			return value;
		}

		return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) ? value : null;
	}
}
