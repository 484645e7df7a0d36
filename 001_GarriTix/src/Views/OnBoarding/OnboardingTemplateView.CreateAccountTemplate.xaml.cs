/*
 * Builds, in code, the create-account step of onboarding as one grid of eight auto-sized rows: a
 * title, five text entries, an agreement checkbox and a terms label with tappable links. Each
 * entry binds its text to "{field}.Value" and its error to "{field}.Errors" on the current binding
 * context. Text changes, checkbox toggles and link taps run commands found on the nearest ancestor
 * whose binding context is an OnboardingTemplateViewModel. Styles and converters are looked up in
 * the page's own resources first, then in the application's.
 */
using GarriTix.Extensions;
using GarriTix.Resources.Translations;
using GarriTix.Services.Base;
using GarriTix.ViewModels.OnBoarding;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using EvriLia.Maui.Base;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Extensions;
using EvriLia.Maui.Interfaces;
using EvriLia.Maui.Views;
using EvriLia.Shared.Extensions;
using EvriLia.Shared.Models.Base;

namespace GarriTix.Views.OnBoarding;

public partial class OnboardingTemplateView : TemplateBaseContentPage
{
    public OnboardingTemplateView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Each call returns a new grid; rows 0 to 7 are filled top to bottom by the grid.Add calls
    /// below, so adding a row means adding a RowDefinition too.
    /// </summary>
    private Grid LoadCreateAccountTemplate()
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
                new RowDefinition(GridLength.Auto)
            },
            Style = (Style)GetResource("GridOnboardingTemplateStyleBase")
        };

        // Names are registered in a scope attached to this grid alone, and each call makes a new
        // scope, so building the template again never registers the same name twice in one scope.
        var nameScope = new NameScope();
        NameScope.SetNameScope(grid, nameScope);

        void RegisterName(Element element, string name)
        {
            ((INameScope)nameScope).RegisterName(name, element);
            // StyleId is only filled from the name when nothing set it earlier.
            element.StyleId ??= name;
        }

        // For field "Email" this binds Text two-way to Email.Value and the error text to the first
        // item picked out of Email.Errors by the converter, and every text change runs
        // TemplateValidateStepCommand. A null contentType leaves TextContentType at its default,
        // as the password entry does.
        TmEntry CreateEntry(string field, TextContentTypeEnum? contentType)
        {
            var entry = new TmEntry();
            entry.SetBinding(TmEntry.EntryErrorTextProperty, new Binding($"{field}.Errors", converter: (IValueConverter)GetResource("TmFirstValidationErrorConverter")));
            entry.SetValue(TmEntry.ControlStyleProperty, GetResource("EntryDefaultStyle"));
            entry.SetBinding(TmEntry.TextProperty, new Binding($"{field}.Value", BindingMode.TwoWay));
            entry.SetBinding(TmEntry.TextChangeCommandProperty, TemplateCommandBinding("TemplateValidateStepCommand"));
            if (contentType.HasValue)
            {
                entry.SetValue(TmEntry.TextContentTypeProperty, contentType.Value);
            }
            return entry;
        }

        // Only spans given a tapCommand are underlined and get a tap recognizer bound to that
        // command; the others are plain text.
        Span CreateSpan(string styleKey, string text, string tapCommand = null)
        {
            var span = new Span
            {
                Style = (Style)GetResource(styleKey),
                Text = text
            };
            if (tapCommand != null)
            {
                span.TextDecorations = TextDecorations.Underline;
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, TemplateCommandBinding(tapCommand));
                span.GestureRecognizers.Add(tap);
            }
            return span;
        }

        var titleLabel = new Label
        {
            Margin = new Thickness(0),
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Style = (Style)GetResource("LabelStyleBoldLarge"),
            Text = AppResources.Create_Your_Account
        };
        grid.Add(titleLabel, 0, 0);

        // The first-name entry is the only entry not registered by name in the grid's scope.
        var entryFirstName = CreateEntry("FirstName", TextContentTypeEnum.GivenName);
        entryFirstName.SetValue(TmEntry.EntryTitleProperty, AppResources.First_Name);
        entryFirstName.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
        entryFirstName.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
        grid.Add(entryFirstName, 0, 1);

        var entryLastName = CreateEntry("LastName", TextContentTypeEnum.FamilyName);
        RegisterName(entryLastName, "EntryLastName");
        entryLastName.SetValue(TmEntry.EntryTitleProperty, AppResources.Last_Name);
        entryLastName.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
        entryLastName.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
        grid.Add(entryLastName, 0, 2);

        var entryMail = CreateEntry("Email", TextContentTypeEnum.Email);
        RegisterName(entryMail, "EntryMail");
        entryMail.SetValue(TmEntry.EntryTitleProperty, AppResources.Mail_Address);
        entryMail.SetValue(TmEntry.KeyboardProperty, Keyboard.Email);
        entryMail.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
        entryMail.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
        grid.Add(entryMail, 0, 3);

        var entryPhone = CreateEntry("CellPhone", TextContentTypeEnum.TelephoneNumber);
        RegisterName(entryPhone, "EntryPhone");
        entryPhone.SetValue(TmEntry.EntryInfoTextProperty, AppResources.Mobile_Phone_Placeholder_Info);
        // Unlike the other entries, the phone entry takes its title and its validation-message
        // mode from the binding context, CellPhoneTitle and CellPhoneValidateType, rather than
        // fixed values.
        entryPhone.SetBinding(TmEntry.EntryTitleProperty, new Binding("CellPhoneTitle"));
        entryPhone.SetValue(TmEntry.KeyboardProperty, Keyboard.Telephone);
        entryPhone.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
        entryPhone.SetBinding(TmEntry.ShowValidationMessagesModeProperty, new Binding("CellPhoneValidateType"));
        grid.Add(entryPhone, 0, 4);

        // Passing null skips the content type, so the password entry gets no autofill hint from
        // CreateEntry.
        var entryPassword = CreateEntry("Password", null);
        RegisterName(entryPassword, "EntryPassword");
        entryPassword.SetBinding(TmEntry.EntryInfoTextProperty, new Binding("PasswordPlaceHolder"));
        entryPassword.SetValue(TmEntry.EntryTitleProperty, AppResources.Password);
        entryPassword.SetValue(TmEntry.IsPasswordProperty, true);
        // The password entry is the last input, so its return key is Done, while the entries above
        // it use Next.
        entryPassword.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Done);
        entryPassword.SetValue(TmEntry.ShowPasswordToggleProperty, true);
        entryPassword.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
        grid.Add(entryPassword, 0, 5);

        // The Auto column keeps the checkbox at its natural width and the Star column gives the
        // rest of the row to the agreement text.
        var agreementGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            },
            Margin = new Thickness(0, 0, 0, 8)
        };

        var agreementCheckBox = new TmCheckBox
        {
            VerticalOptions = LayoutOptions.Start,
            Margin = new Thickness(0, 6, 0, 0)
        };
        agreementCheckBox.SetValue(TmCheckBox.ControlStyleProperty, GetResource("CheckBoxNoTextStyle"));
        agreementCheckBox.SetBinding(TmCheckBox.IsCheckedProperty, new Binding("AgreementChecked"));
        // Toggling the checkbox reruns the same step validation command as typing in any entry, so
        // the step is rechecked after each agreement change.
        agreementCheckBox.SetBinding(TmCheckBox.CheckBoxChangeCommandProperty, TemplateCommandBinding("TemplateValidateStepCommand"));
        agreementGrid.Add(agreementCheckBox, 0, 0);

        var agreementLabel = new Label
        {
            Text = AppResources.I_Accept_And_More,
            Style = (Style)GetResource("LabelStyleNormalMicro"),
            Margin = new Thickness(0)
        };
        agreementGrid.Add(agreementLabel, 1, 0);
        grid.Add(agreementGrid, 0, 6);

        // Seven spans alternate normal and bold styles; only the bold ones, parts two, four and
        // six, carry tap commands and so show as underlined links.
        var termsLabel = new Label
        {
            Margin = new Thickness(0, 0, 0, 16),
            VerticalOptions = LayoutOptions.Center,
            FormattedText = new FormattedString
            {
                Spans =
                {
                    CreateSpan("SpanStyleNormalMicro", AppResources.Terms_Part_One),
                    CreateSpan("SpanStyleBoldMicro", AppResources.Terms_Part_Two, "TapMembersCommand"),
                    CreateSpan("SpanStyleNormalMicro", AppResources.Terms_Part_Three),
                    CreateSpan("SpanStyleBoldMicro", AppResources.Terms_Part_Four, "TapBrivanoPrivacyCommand"),
                    CreateSpan("SpanStyleNormalMicro", AppResources.Terms_Part_Five),
                    CreateSpan("SpanStyleBoldMicro", AppResources.Terms_Part_Six, "TapBraritraPrivacyCommand"),
                    CreateSpan("SpanStyleNormalMicro", AppResources.Terms_Part_Seven)
                }
            }
        };

        var termsGrid = new Grid();
        termsGrid.Add(termsLabel);
        grid.Add(termsGrid, 0, 7);

        return grid;
    }

    /// <summary>
    /// FindAncestorBindingContext walks up the visual tree to the first element whose
    /// BindingContext is an OnboardingTemplateViewModel and uses that context as the source, so
    /// commands resolve there even when a nearer control has a different binding context.
    /// </summary>
    private static Binding TemplateCommandBinding(string path)
    {
        return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(OnboardingTemplateViewModel)));
    }

    /// <summary>
    /// A key found in the page's Resources wins over one of the same name in the application
    /// resources.
    /// </summary>
    private object GetResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        // The indexer is used as the fallback, so a key missing from both dictionaries fails here
        // instead of returning null.
        return Application.Current.Resources[key];
    }
}
