/*
 * Builds the invite-a-partner onboarding step in code and returns it as a grid. The grid holds a
 * title, a description, a mail/SMS choice, one contact entry per invite type and an activity
 * indicator. Each style comes from FindTemplateResource, which checks the page's own resources
 * before the application's. Visibility, radio state, entry text and validation errors come from
 * bindings against whatever binding context the grid inherits. The entries' text-change command is
 * instead taken from the nearest ancestor whose binding context is an OnboardingTemplateViewModel.
 */
#pragma warning disable RS0030 // Do not use banned APIs
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

using GarriTix.Resources.Translations;
using GarriTix.ViewModels.OnBoarding;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;

namespace GarriTix.Views.OnBoarding
{
    public partial class OnboardingTemplateView : EvriLia.Maui.Views.TemplateBaseContentPage
    {
        /// <summary>
        /// The returned grid is not attached to anything here, so the caller must place it in the
        /// page before its bindings can resolve against an inherited binding context.
        /// </summary>
        private Grid CreateInvitePartnerTemplate()
        {
            // Rows 0–5 size to their content, and row 6 takes all leftover height, so anything put
            // in rows 7 and 8 ends up pinned to the bottom of the grid.
            var grid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Star) },
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                },
            };
            // If the key is found in neither dictionary, FindTemplateResource returns null and the
            // grid is left without a style rather than throwing.
            grid.SetValue(VisualElement.StyleProperty, FindTemplateResource("GridOnboardingTemplateStyleBase"));

            var titleLabel = new Label();
            Grid.SetRow(titleLabel, 0);
            titleLabel.Margin = new Thickness(0);
            titleLabel.HorizontalTextAlignment = TextAlignment.Center;
            titleLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("LabelStyleBabyLarge"));
            titleLabel.Text = AppResources.Do_You_Want_To_Invite_A_Partner;
            grid.Children.Add(titleLabel);

            var descriptionLabel = new Label();
            Grid.SetRow(descriptionLabel, 1);
            descriptionLabel.Margin = new Thickness(0);
            descriptionLabel.HorizontalTextAlignment = TextAlignment.Center;
            descriptionLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("LabelStyleNormalMedium"));
            descriptionLabel.Text = AppResources.When_You_Share_Your_Family_Profile_With_A_Partner_And_More;
            grid.Children.Add(descriptionLabel);

            var inviteLabel = new Label();
            Grid.SetRow(inviteLabel, 3);
            // The negative bottom margin shrinks this label's measured height by 15, so the radio
            // row placed in row 4 starts 15 units closer to it.
            inviteLabel.Margin = new Thickness(0, 0, 0, -15);
            // The label and the radio row below share the ShowSms binding, so they hide together,
            // while the two entries stay governed only by InviteMail and InviteSms.
            inviteLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowSms");
            inviteLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("LabelStyleBoldMicro"));
            inviteLabel.Text = AppResources.Invite;
            inviteLabel.VerticalOptions = LayoutOptions.Start;
            grid.Children.Add(inviteLabel);

            var inviteTypeLayout = new HorizontalStackLayout();
            Grid.SetRow(inviteTypeLayout, 4);
            inviteTypeLayout.HeightRequest = 50d;
            inviteTypeLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowSms");
            inviteTypeLayout.Spacing = 4d;
            inviteTypeLayout.VerticalOptions = LayoutOptions.Start;

            // The whole row is the tap target. The buttons and labels inside are
            // input-transparent, so a tap anywhere reaches this recognizer, and the checked state
            // changes only when the view model updates InviteMail or InviteSms.
            var inviteTypeTap = new TapGestureRecognizer();
            inviteTypeTap.SetBinding(TapGestureRecognizer.CommandProperty, "InViteTypeSwitchCommand");
            inviteTypeLayout.GestureRecognizers.Add(inviteTypeTap);

            var mailRadioButton = new RadioButton();
            // The two buttons share the group name "privacy", so checking one unchecks the other.
            mailRadioButton.GroupName = "privacy";
            mailRadioButton.InputTransparent = true;
            mailRadioButton.SetBinding(RadioButton.IsCheckedProperty, "InviteMail");
            mailRadioButton.SetValue(VisualElement.StyleProperty, FindTemplateResource("RadiobuttonBarBaseStyle"));
            mailRadioButton.VerticalOptions = LayoutOptions.Center;
            inviteTypeLayout.Children.Add(mailRadioButton);

            var mailLabel = new Label();
            mailLabel.InputTransparent = true;
            mailLabel.LineHeight = 1d;
            mailLabel.Margin = new Thickness(0);
            mailLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("LabelStyleNormalMedium"));
            mailLabel.Text = AppResources.Mail;
            inviteTypeLayout.Children.Add(mailLabel);

            var smsRadioButton = new RadioButton();
            smsRadioButton.GroupName = "privacy";
            smsRadioButton.InputTransparent = true;
            smsRadioButton.SetBinding(RadioButton.IsCheckedProperty, "InviteSms");
            smsRadioButton.SetValue(VisualElement.StyleProperty, FindTemplateResource("RadiobuttonBarBaseStyle"));
            smsRadioButton.VerticalOptions = LayoutOptions.Center;
            inviteTypeLayout.Children.Add(smsRadioButton);

            var smsLabel = new Label();
            smsLabel.InputTransparent = true;
            smsLabel.LineHeight = 1d;
            smsLabel.Margin = new Thickness(0);
            smsLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("LabelStyleNormalMedium"));
            smsLabel.Text = AppResources.SMS;
            inviteTypeLayout.Children.Add(smsLabel);

            grid.Children.Add(inviteTypeLayout);

            // Both entries sit in row 5, and their visibility is bound to InviteMail and InviteSms
            // respectively, so with the exclusive radio pair only the entry for the chosen invite
            // type shows.
            var emailEntry = new TmEntry();
            Grid.SetRow(emailEntry, 5);
            emailEntry.Margin = new Thickness(3, 0, 3, 5);
            // The converter is read from resources with an "as" cast. If the key is missing or the
            // value is not an IValueConverter, the binding gets a null converter and passes
            // Email.Errors through unconverted.
            emailEntry.SetBinding(TmEntry.EntryErrorTextProperty, new Binding("Email.Errors", converter: FindTemplateResource("TmFirstValidationErrorConverter") as IValueConverter));
            emailEntry.SetValue(TmEntry.EntryPlaceholderProperty, "sample@mail.com");
            emailEntry.SetValue(TmEntry.ControlStyleProperty, FindTemplateResource("EntryDefaultStyle"));
            emailEntry.SetValue(TmEntry.EntryTitleProperty, AppResources.Your_Partners_Mail_Address);
            emailEntry.SetBinding(VisualElement.IsVisibleProperty, "InviteMail");
            emailEntry.SetValue(TmEntry.KeyboardProperty, Keyboard.Email);
            emailEntry.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Done);
            emailEntry.SetValue(TmEntry.ShowValidationMessagesModeProperty, ShowValidationMessagesModeEnum.Always);
            // Two-way, so typing writes into Email.Value and any change the view model makes to it
            // shows up in the entry.
            emailEntry.SetBinding(TmEntry.TextProperty, new Binding("Email.Value", BindingMode.TwoWay));
            // FindAncestorBindingContext walks up the visual tree to the first ancestor whose
            // binding context is an OnboardingTemplateViewModel. So while Value and Errors resolve
            // against the step's own context, validation runs on the page-level view model on
            // every text change, because ValidationOnTextChange is set.
            emailEntry.SetBinding(TmEntry.TextChangeCommandProperty, new Binding("TemplateValidateStepCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(OnboardingTemplateViewModel))));
            emailEntry.SetValue(TmEntry.ValidationOnTextChangeProperty, true);
            grid.Children.Add(emailEntry);

            var cellPhoneEntry = new TmEntry();
            Grid.SetRow(cellPhoneEntry, 5);
            cellPhoneEntry.Margin = new Thickness(3, 0, 3, 5);
            cellPhoneEntry.SetBinding(TmEntry.EntryErrorTextProperty, new Binding("CellPhone.Errors", converter: FindTemplateResource("TmFirstValidationErrorConverter") as IValueConverter));
            cellPhoneEntry.SetValue(TmEntry.EntryPlaceholderProperty, AppResources.Mobile_Phone_Placeholder_Info);
            cellPhoneEntry.SetValue(TmEntry.ControlStyleProperty, FindTemplateResource("EntryDefaultStyle"));
            cellPhoneEntry.SetValue(TmEntry.EntryTitleProperty, AppResources.Cell_Phone);
            cellPhoneEntry.SetBinding(VisualElement.IsVisibleProperty, "InviteSms");
            cellPhoneEntry.SetValue(TmEntry.KeyboardProperty, Keyboard.Telephone);
            cellPhoneEntry.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Done);
            cellPhoneEntry.SetValue(TmEntry.ShowValidationMessagesModeProperty, ShowValidationMessagesModeEnum.Always);
            cellPhoneEntry.SetBinding(TmEntry.TextProperty, new Binding("CellPhone.Value", BindingMode.TwoWay));
            cellPhoneEntry.SetBinding(TmEntry.TextChangeCommandProperty, new Binding("TemplateValidateStepCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(OnboardingTemplateViewModel))));
            // Unlike the mail entry, this one also declares a telephone text content type
            // alongside the telephone keyboard.
            cellPhoneEntry.SetValue(TmEntry.TextContentTypeProperty, TextContentTypeEnum.Telephone);
            cellPhoneEntry.SetValue(TmEntry.ValidationOnTextChangeProperty, true);
            grid.Children.Add(cellPhoneEntry);

            var activityIndicator = new ActivityIndicator();
            // Row 3 with a span of 5 covers rows 3 through 7. Being added last, the indicator is
            // drawn over the invite label, radio row and entries.
            Grid.SetRow(activityIndicator, 3);
            Grid.SetRowSpan(activityIndicator, 5);
            grid.Children.Add(activityIndicator);

            return grid;
        }

        /// <summary>
        /// Looks up a resource by key, first in the page's own Resources and then in the
        /// application's, returning null when neither has it.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Application.Current may be null, in which case the null-conditional yields a null
            // bool?. Comparing with true turns that into false, so the method returns null instead
            // of a stale value.
            return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
        }
    }
}
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
#pragma warning restore RS0030 // Do not use banned APIs
