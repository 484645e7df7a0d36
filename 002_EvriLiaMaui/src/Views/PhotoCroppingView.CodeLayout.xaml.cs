/*
 * Builds the photo-cropping page in code and binds each control to PhotoCroppingViewModel
 * properties and commands. InitializeComponent lays out a four-row grid: size information, the
 * cropper canvas, the format pickers, and the cancel, rotate and save bar. A spinner spans all
 * four rows. Helper methods create the repeated labels, icons and frames. FindResource checks page
 * resources before application resources, so the CropImageLayoutFrame style is added before any
 * format frame is built.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using EvriLia.Maui.Const;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Models;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.ViewModels;
using EvriLia.Shared.Resources.Translations;

namespace EvriLia.Maui.Views;

public partial class PhotoCroppingView : BaseContentPage
{
	public PhotoCroppingView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		SetBinding(TitleProperty, new Binding(nameof(PhotoCroppingViewModel.Title)));
		BackgroundColor = Colors.Black;
		Shell.SetTabBarIsVisible(this, false);

		var cropImageLayoutFrame = new Style(typeof(Frame));
		cropImageLayoutFrame.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0) });
		cropImageLayoutFrame.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
		cropImageLayoutFrame.Setters.Add(new Setter { Property = Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, Value = new Thickness(8, 3) });
		cropImageLayoutFrame.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
		cropImageLayoutFrame.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 11f });
		Resources.Add("CropImageLayoutFrame", cropImageLayoutFrame);

		var rootGrid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star),
				new RowDefinition(new GridLength(100)),
				new RowDefinition(GridLength.Auto)
			},
			RowSpacing = 4
		};

		// Size information
		var infoGrid = new Grid
		{
			Margin = new Thickness(8, 0),
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			},
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(new GridLength(25))
			}
		};
		Grid.SetRow(infoGrid, 0);

		var minimumSizeLabel = CreateSizeLabel(0, 0, TextAlignment.Start);
		minimumSizeLabel.Text = TmResources.Minimum_Size;
		infoGrid.Children.Add(minimumSizeLabel);

		var minimumSizeValueLabel = CreateSizeLabel(0, 2, TextAlignment.End);
		minimumSizeValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(PhotoCroppingViewModel.MinImageInfo)));
		infoGrid.Children.Add(minimumSizeValueLabel);

		var recommendedSizeLabel = CreateSizeLabel(1, 0, TextAlignment.Start);
		recommendedSizeLabel.Text = TmResources.Recommended_Minimum_Size;
		infoGrid.Children.Add(recommendedSizeLabel);

		var recommendedSizeValueLabel = CreateSizeLabel(1, 2, TextAlignment.End);
		recommendedSizeValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(PhotoCroppingViewModel.RecImageInfo)));
		infoGrid.Children.Add(recommendedSizeValueLabel);

		var currentSizeLabel = CreateSizeLabel(2, 0, TextAlignment.Start);
		currentSizeLabel.Text = TmResources.Current_Size;
		infoGrid.Children.Add(currentSizeLabel);

		var currentSizeValueLabel = CreateSizeLabel(2, 2, TextAlignment.End);
		currentSizeValueLabel.SetBinding(Label.TextProperty, new Binding(nameof(PhotoCroppingViewModel.ImageInfo)));
		infoGrid.Children.Add(currentSizeValueLabel);

		var tooSmallLabel = new Label
		{
			Style = FindResource("PhotoCroppingViewSizeLabelStyle") as Style,
			FontAutoScalingEnabled = false,
			Text = TmResources.Too_Small_Image,
			TextColor = AppColors.Red500Color
		};
		Grid.SetRow(tooSmallLabel, 3);
		Grid.SetColumnSpan(tooSmallLabel, 3);
		tooSmallLabel.SetBinding(IsVisibleProperty, new Binding(nameof(PhotoCroppingViewModel.IsValid), converter: FindResource("InvertedBoolConverter") as IValueConverter));
		infoGrid.Children.Add(tooSmallLabel);

		rootGrid.Children.Add(infoGrid);

		// Cropper
		var cropperGrid = new Grid();
		Grid.SetRow(cropperGrid, 1);

		var cropperCanvas = new TmPhotoCropperCanvasView { BackgroundColor = AppColors.BlackColor };
		cropperCanvas.SetBinding(TmPhotoCropperCanvasView.AspectRatioProperty, new Binding(nameof(PhotoCroppingViewModel.AspectRatio)));
		cropperCanvas.SetBinding(TmPhotoCropperCanvasView.CropRectProperty, new Binding(nameof(PhotoCroppingViewModel.CropRect)));
		cropperCanvas.SetBinding(TmPhotoCropperCanvasView.PickedBitmapProperty, new Binding(nameof(PhotoCroppingViewModel.PickedBitmap)));
		cropperCanvas.SetBinding(TmPhotoCropperCanvasView.RectSelectedProperty, new Binding(nameof(PhotoCroppingViewModel.RectSelected)));
		cropperGrid.Children.Add(cropperCanvas);

		rootGrid.Children.Add(cropperGrid);

		// Image format pickers
		var editGrid = new Grid
		{
			StyleId = "EditGrid",
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star)
			},
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)
			},
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetRow(editGrid, 2);
		editGrid.SetBinding(IsVisibleProperty, new Binding(nameof(PhotoCroppingViewModel.ShowImageFormatPickers)));
		EditGrid = editGrid;

		var landscapeIcon = CreateFormatIcon(0, 42, nameof(PhotoCroppingViewModel.LandscapeIconFont), ImageFormatType.Landscape);
		landscapeIcon.LineHeight = 1;
		editGrid.Children.Add(landscapeIcon);
		editGrid.Children.Add(CreateFormatFrame(0, nameof(PhotoCroppingViewModel.LandscapeBackgroundColor), TmResources.Landscape, nameof(PhotoCroppingViewModel.LandscapeTextColor)));

		var portraitIcon = CreateFormatIcon(1, 42, nameof(PhotoCroppingViewModel.PortraitIconFont), ImageFormatType.Portrait);
		editGrid.Children.Add(portraitIcon);
		editGrid.Children.Add(CreateFormatFrame(1, nameof(PhotoCroppingViewModel.PortraitBackgroundColor), TmResources.Portrait, nameof(PhotoCroppingViewModel.PortraitTextColor)));

		var squareIcon = CreateFormatIcon(2, 42, nameof(PhotoCroppingViewModel.SquareIconFont), ImageFormatType.Square);
		squareIcon.LineHeight = 1;
		editGrid.Children.Add(squareIcon);
		editGrid.Children.Add(CreateFormatFrame(2, nameof(PhotoCroppingViewModel.SquareBackgroundColor), TmResources.Square, nameof(PhotoCroppingViewModel.SquareTextColor)));

		var fullScreenIcon = CreateFormatIcon(3, 55, nameof(PhotoCroppingViewModel.FullScreenIconFont), ImageFormatType.FullScreen);
		fullScreenIcon.LineHeight = 1;
		editGrid.Children.Add(fullScreenIcon);
		editGrid.Children.Add(CreateFormatFrame(3, nameof(PhotoCroppingViewModel.FullScreenBackgroundColor), TmResources.Full_Page, nameof(PhotoCroppingViewModel.FullScreenTextColor)));

		rootGrid.Children.Add(editGrid);

		// Actions
		var actionGrid = new Grid
		{
			Padding = new Thickness(16, 4, 16, 8),
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			},
			HorizontalOptions = LayoutOptions.FillAndExpand
		};
		Grid.SetRow(actionGrid, 3);

		var rotateLabel = new Label
		{
			FontFamily = "TmIconsFont",
			FontSize = 40,
			HorizontalTextAlignment = TextAlignment.Center,
			Text = "\uEA10",
			TextColor = AppColors.WhiteColor
		};
		Grid.SetColumn(rotateLabel, 1);
		Grid.SetColumnSpan(rotateLabel, 1);
		var rotateTap = new TapGestureRecognizer { CommandParameter = "90" };
		rotateTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(PhotoCroppingViewModel.RotatePhotoCommand)));
		rotateLabel.GestureRecognizers.Add(rotateTap);
		actionGrid.Children.Add(rotateLabel);

		var cancelButton = new TmButton
		{
			Margin = new Thickness(0),
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			VerticalOptions = LayoutOptions.CenterAndExpand
		};
		Grid.SetColumn(cancelButton, 0);
		cancelButton.SetValue(TmButton.ControlStyleProperty, FindResource("PhotoCroppingViewCButtonStyle"));
		cancelButton.SetBinding(TmButton.CommandProperty, new Binding(nameof(PhotoCroppingViewModel.CancelCommand)));
		cancelButton.SetValue(TmButton.IsValidProperty, true);
		cancelButton.SetValue(TmButton.TitleTextProperty, TmResources.Cancel);
		actionGrid.Children.Add(cancelButton);

		var saveButton = new TmButton
		{
			Margin = new Thickness(0),
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			VerticalOptions = LayoutOptions.CenterAndExpand
		};
		Grid.SetColumn(saveButton, 2);
		saveButton.SetValue(TmButton.ControlStyleProperty, FindResource("PhotoCroppingViewCButtonStyle"));
		saveButton.SetBinding(TmButton.CommandProperty, new Binding(nameof(PhotoCroppingViewModel.SaveCommand)));
		saveButton.SetBinding(TmButton.IsValidProperty, new Binding(nameof(PhotoCroppingViewModel.IsValid)));
		saveButton.SetValue(TmButton.TitleTextProperty, TmResources.Save);
		actionGrid.Children.Add(saveButton);

		rootGrid.Children.Add(actionGrid);

		// Busy indicator
		var spinner = new ActivityIndicator
		{
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center,
			WidthRequest = 100,
			Color = AppColors.Primary500Color
		};
		Grid.SetRowSpan(spinner, 4);
		spinner.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(PhotoCroppingViewModel.SpinnerOn)));
		spinner.SetBinding(IsVisibleProperty, new Binding(nameof(PhotoCroppingViewModel.SpinnerOn)));
		rootGrid.Children.Add(spinner);

		Content = rootGrid;
	}

	private Label CreateSizeLabel(int row, int column, TextAlignment alignment)
	{
		var label = new Label
		{
			HorizontalTextAlignment = alignment,
			Style = FindResource("PhotoCroppingViewSizeLabelStyle") as Style,
			FontAutoScalingEnabled = false
		};
		Grid.SetRow(label, row);
		Grid.SetColumn(label, column);
		// Caption and value labels alike are visible only while ShowSizeLabels is true.
		label.SetBinding(IsVisibleProperty, new Binding(nameof(PhotoCroppingViewModel.ShowSizeLabels)));
		return label;
	}

	private Label CreateFormatIcon(int column, double fontSize, string iconPath, ImageFormatType formatType)
	{
		var icon = new Label
		{
			Margin = new Thickness(2, 0),
			FontFamily = "TmIconsFont",
			FontSize = fontSize,
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Center,
			VerticalTextAlignment = TextAlignment.Center,
			HorizontalTextAlignment = TextAlignment.Center,
			TextColor = AppColors.WhiteColor
		};
		Grid.SetRow(icon, 0);
		Grid.SetColumn(icon, column);
		icon.SetBinding(Label.TextProperty, CreateViewModelBinding(iconPath));

		// The ImageFormatType value travels as the command parameter, so a single
		// ImageFormatCommand serves all four icons.
		var tap = new TapGestureRecognizer { CommandParameter = formatType };
		tap.SetBinding(TapGestureRecognizer.CommandProperty, CreateViewModelBinding(nameof(PhotoCroppingViewModel.ImageFormatCommand)));
		icon.GestureRecognizers.Add(tap);
		return icon;
	}

	private Frame CreateFormatFrame(int column, string backgroundPath, string title, string textColorPath)
	{
		var titleLabel = new Label
		{
			HorizontalOptions = LayoutOptions.Center,
			HorizontalTextAlignment = TextAlignment.Center,
			LineHeight = 1,
			Margin = new Thickness(0),
			Style = FindResource("PhotoCroppingViewCropTitleLabelStyle") as Style,
			Text = title
		};
		titleLabel.SetBinding(Label.TextColorProperty, CreateViewModelBinding(textColorPath));

		var frame = new Frame
		{
			Style = FindResource("CropImageLayoutFrame") as Style,
			Content = titleLabel
		};
		Grid.SetRow(frame, 1);
		Grid.SetColumn(frame, column);
		frame.SetBinding(BackgroundColorProperty, CreateViewModelBinding(backgroundPath));
		return frame;
	}

	private static Binding CreateViewModelBinding(string path)
	{
		// Resolves against the first ancestor whose binding context is a PhotoCroppingViewModel,
		// instead of the element's own inherited context.
		return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PhotoCroppingViewModel)));
	}

	private object FindResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
		{
			return value;
		}

		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
		{
			return value;
		}

		// With the key in neither dictionary this yields null, and the Style assignments cast with
		// as, so such a control keeps no style.
		return null;
	}
}
