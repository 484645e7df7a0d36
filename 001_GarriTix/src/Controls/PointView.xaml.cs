/*
 * Shows a point value and a title in two labels. Each bindable property has a change callback that
 * writes the new value straight into its label. The point label turns gray when its text is
 * exactly "0" and black otherwise. The constructor makes the view itself the binding context of
 * its inner content.
 */
namespace GarriTix.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Services;
using EvriLia.Shared.ViewModels;

public partial class PointView : BaseContentView
{
	public static readonly BindableProperty TextPointProperty = BindableProperty.Create(
		nameof(TextPoint),
		typeof(string),
		typeof(PointView),
		"0",
		defaultBindingMode: BindingMode.TwoWay,
		propertyChanged: TextPointPropertyChanged);

	public string TextPoint
	{
		get => (string)GetValue(TextPointProperty);
		set => SetValue(TextPointProperty, value);
	}

	public static readonly BindableProperty TextTitleProperty = BindableProperty.Create(
		nameof(TextTitle),
		typeof(string),
		typeof(PointView),
		"",
		defaultBindingMode: BindingMode.TwoWay,
		propertyChanged: TextTitlePropertyChanged);

	public string TextTitle
	{
		get => (string)GetValue(TextTitleProperty);
		set => SetValue(TextTitleProperty, value);
	}

	public PointView()
	{
		InitializeComponent();

		// The inner XAML then binds against this view's own properties, while the view's
		// BindingContext is left to its parent.
		this.Content.BindingContext = this;
	}

	private static void TextPointPropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		// A null value leaves the label showing its previous text.
		if (bindable is PointView view && newValue != null)
		{
			// The check is an exact string match, so values such as "00" or "0.0" are shown in
			// black.
			view.PointLabel.TextColor = (newValue.ToString() == "0") ? AppColors.Gray700Color : AppColors.BlackColor;
			view.PointLabel.Text = newValue.ToString();
		}
	}

	private static void TextTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is PointView view && newValue != null)
		{
			view.PointTitleLabel.Text = newValue.ToString();
		}
	}
}
