/*
 * Builds the additional-info step of the onboarding page in code: a grid with a title and
 * subtitle, then address, c/o address, postal code and city entries and a country picker, all
 * bound to the current binding context. The address, postal code and city entries show their
 * field's first validation error through a converter. Each of the four entries binds its
 * text-change command to TemplateValidateStepCommand on the nearest ancestor
 * OnboardingTemplateViewModel, so typing triggers validation of the step. Styles and converters
 * are looked up through GetStaticResource, which checks the page's resources before the
 * application's.
 */
using EvriLia.Maui.Views;
using GarriTix.ViewModels.OnBoarding;
using GarriTix.Resources.Translations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using EvriLia.Maui.Controls;

namespace GarriTix.Views.OnBoarding;

public partial class OnboardingTemplateView : TemplateBaseContentPage
{
	public OnboardingTemplateView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Returns a new grid on each call. Of its eleven rows, only rows 0, 1 and 4 to 8 receive a
	/// child here. The picker sits in row 8, the single Star row, which takes the space left after
	/// the Auto rows.
	/// </summary>
	private Grid LoadAdditionalInfoTemplate()
	{
		var grid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)
			},
			Style = GetStaticResource("GridOnboardingTemplateStyleBase") as Style
		};

		// A fresh name scope is attached to the grid so the names registered below resolve from
		// this grid rather than from the page's own scope.
		var nameScope = new NameScope();
		NameScope.SetNameScope(grid, nameScope);

		var mainTitleLabel = new Label
		{
			Margin = new Thickness(0),
			HorizontalTextAlignment = TextAlignment.Center,
			Style = GetStaticResource("LabelStyleBoldLarge") as Style
		};
		Grid.SetRow(mainTitleLabel, 0);
		mainTitleLabel.SetBinding(Label.TextProperty, new Binding("MainTitle"));
		grid.Children.Add(mainTitleLabel);

		var subTitleLabel = new Label
		{
			Margin = new Thickness(0),
			HorizontalTextAlignment = TextAlignment.Center,
			Style = GetStaticResource("LabelStyleNormalMedium") as Style
		};
		Grid.SetRow(subTitleLabel, 1);
		subTitleLabel.SetBinding(Label.TextProperty, new Binding("SubTitle"));
		grid.Children.Add(subTitleLabel);

		// The StyleId and the registered name use the same string, so the control can be found
		// either way.
		var entryAddress = new TmEntry { StyleId = "EntryAddress" };
		nameScope.RegisterName("EntryAddress", entryAddress);
		Grid.SetRow(entryAddress, 4);
		// If the converter key is missing, the as cast yields null and the binding passes the
		// Errors value through unconverted.
		entryAddress.SetBinding(TmEntry.EntryErrorTextProperty, new Binding("Address.Errors", converter: GetStaticResource("TmFirstValidationErrorConverter") as IValueConverter));
		entryAddress.SetValue(TmEntry.ControlStyleProperty, GetStaticResource("EntryDefaultStyle"));
		entryAddress.SetBinding(TmEntry.EntryTitleProperty, new Binding("AddressTitle"));
		entryAddress.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
		entryAddress.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
		// TwoWay mode writes the typed text back into Address.Value, which the validate-step
		// command then sees.
		entryAddress.SetBinding(TmEntry.TextProperty, new Binding("Address.Value", BindingMode.TwoWay));
		entryAddress.SetBinding(TmEntry.TextChangeCommandProperty, CreateValidateStepBinding());
		entryAddress.SetValue(TmEntry.TextContentTypeProperty, TextContentTypeEnum.StreetAddress);
		grid.Children.Add(entryAddress);

		var entryCoAddress = new TmEntry { StyleId = "EntryCoAddress" };
		nameScope.RegisterName("EntryCoAddress", entryCoAddress);
		Grid.SetRow(entryCoAddress, 5);
		entryCoAddress.SetValue(TmEntry.ControlStyleProperty, GetStaticResource("EntryDefaultStyle"));
		// The title is a fixed localized string, not a binding. Unlike the other entries, this one
		// has no error-text binding.
		entryCoAddress.SetValue(TmEntry.EntryTitleProperty, AppResources.Co_Address);
		entryCoAddress.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
		entryCoAddress.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
		entryCoAddress.SetBinding(TmEntry.TextChangeCommandProperty, CreateValidateStepBinding());
		// Binds to CoAddress itself rather than to a Value sub-property like the other three
		// entries.
		entryCoAddress.SetBinding(TmEntry.TextProperty, new Binding("CoAddress", BindingMode.TwoWay));
		grid.Children.Add(entryCoAddress);

		var entryPostCode = new TmEntry { StyleId = "EntryPostCode" };
		nameScope.RegisterName("EntryPostCode", entryPostCode);
		Grid.SetRow(entryPostCode, 6);
		entryPostCode.SetBinding(TmEntry.EntryErrorTextProperty, new Binding("PostalCode.Errors", converter: GetStaticResource("TmFirstValidationErrorConverter") as IValueConverter));
		entryPostCode.SetBinding(TmEntry.EntryPlaceholderProperty, new Binding("PostalCodePlaceholder"));
		entryPostCode.SetValue(TmEntry.ControlStyleProperty, GetStaticResource("EntryDefaultStyle"));
		entryPostCode.SetBinding(TmEntry.EntryTitleProperty, new Binding("PostalCodeTitle"));
		// Shows a numeric keyboard for the postal code.
		entryPostCode.SetValue(TmEntry.KeyboardProperty, Keyboard.Numeric);
		entryPostCode.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
		entryPostCode.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
		entryPostCode.SetBinding(TmEntry.TextProperty, new Binding("PostalCode.Value", BindingMode.TwoWay));
		entryPostCode.SetBinding(TmEntry.TextChangeCommandProperty, CreateValidateStepBinding());
		entryPostCode.SetValue(TmEntry.TextContentTypeProperty, TextContentTypeEnum.PostalCode);
		grid.Children.Add(entryPostCode);

		var entryCity = new TmEntry { StyleId = "EntryCity" };
		nameScope.RegisterName("EntryCity", entryCity);
		Grid.SetRow(entryCity, 7);
		entryCity.SetBinding(TmEntry.EntryErrorTextProperty, new Binding("City.Errors", converter: GetStaticResource("TmFirstValidationErrorConverter") as IValueConverter));
		entryCity.SetValue(TmEntry.ControlStyleProperty, GetStaticResource("EntryDefaultStyle"));
		entryCity.SetBinding(TmEntry.EntryTitleProperty, new Binding("CityTitle"));
		// City is the last entry, so it uses Done where the earlier entries use Next.
		entryCity.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Done);
		entryCity.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
		entryCity.SetBinding(TmEntry.TextProperty, new Binding("City.Value", BindingMode.TwoWay));
		entryCity.SetBinding(TmEntry.TextChangeCommandProperty, CreateValidateStepBinding());
		entryCity.SetValue(TmEntry.TextContentTypeProperty, TextContentTypeEnum.City);
		grid.Children.Add(entryCity);

		var myLandPicker = new TmPicker { StyleId = "MyLandPicker" };
		nameScope.RegisterName("MyLandPicker", myLandPicker);
		Grid.SetRow(myLandPicker, 8);
		myLandPicker.SetValue(View.MarginProperty, new Thickness(0, 5, 0, 5));
		myLandPicker.SetValue(TmPicker.EntryTitleProperty, AppResources.Country);
		// The display path is passed as the plain string Name.
		myLandPicker.SetValue(TmPicker.ItemDisplayBindingProperty, "Name");
		myLandPicker.SetBinding(TmPicker.ItemsSourceProperty, new Binding("PickerItems"));
		myLandPicker.SetValue(TmPicker.ControlStyleProperty, GetStaticResource("PickerDefaultStyle"));
		// No mode is given, so the picker property's default binding mode decides whether a
		// selection flows back to SelectedPickerItem.
		myLandPicker.SetBinding(TmPicker.SelectedItemProperty, new Binding("SelectedPickerItem"));
		grid.Children.Add(myLandPicker);

		return grid;
	}

	/// <summary>
	/// Creates a new Binding on each call, so every entry gets its own instance.
	/// FindAncestorBindingContext walks up the visual tree to the first ancestor whose binding
	/// context is an OnboardingTemplateViewModel.
	/// </summary>
	private static Binding CreateValidateStepBinding()
	{
		return new Binding("TemplateValidateStepCommand",
			source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(OnboardingTemplateViewModel)));
	}

	/// <summary>
	/// Returns null when neither dictionary has the key, and callers then cast with as. For
	/// example, if "EntryDefaultStyle" is defined on the page, the application dictionary is never
	/// consulted, so the page's definition takes precedence.
	/// </summary>
	private object GetStaticResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;

		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;

		return null;
	}
}
