#nullable enable
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using GarriTix.ViewModels.OnBoarding;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.SkiaControls;
using GarriTix.Resources.Translations;

namespace GarriTix.Views.OnBoarding
{
    public partial class OnboardingTemplateView : EvriLia.Maui.Views.TemplateBaseContentPage
    {
        private KeyboardAlignedScrollView ScrollControl;
        private TmTemplatedContentPresenter TemplatedContentPresenter;

        public OnboardingTemplateView(OnboardingTemplateViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        [MemberNotNull("ScrollControl")]
        [MemberNotNull("TemplatedContentPresenter")]
        private void InitializeComponent()
        {
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);

            var pageGrid = new Grid();
            var headerGrid = new Grid();
            var backLabel = new Label();
            var backTapGestureRecognizer = new TapGestureRecognizer();
            var progressLine = new TmProgressLine();
            var scrollView = new KeyboardAlignedScrollView();
            var contentGrid = new Grid();
            var swipeUpGestureRecognizer = new SwipeGestureRecognizer();
            var swipeBackGestureRecognizer = new SwipeGestureRecognizer();
            var templatedContentPresenter = new TmTemplatedContentPresenter();
            var nextButton = new TmButton();
            var skipButton = new TmButton();

            nameScope.RegisterName("ScrollControl", scrollView);
            scrollView.StyleId = "ScrollControl";
            nameScope.RegisterName("TemplatedContentPresenter", templatedContentPresenter);
            templatedContentPresenter.StyleId = "TemplatedContentPresenter";
            ScrollControl = scrollView;
            TemplatedContentPresenter = templatedContentPresenter;

            var resources = new ResourceDictionary();
            Resources = resources;

            var gridStyle = new Style(typeof(Grid));
            gridStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
            gridStyle.Setters.Add(new Setter { Property = Grid.RowSpacingProperty, Value = 16d });
            resources.Add("GridOnboardingTemplateStyleBase", gridStyle);

            resources.Add("CreateAccountTemplate", new DataTemplate(LoadDataTemplateDataTemplate3));
            resources.Add("VerifyAccountTemplate", new DataTemplate(LoadDataTemplateDataTemplate4));
            resources.Add("CreatedJoinFamilyTemplate", new DataTemplate(LoadDataTemplateDataTemplate5));
            resources.Add("PregnancyTemplate", new DataTemplate(LoadDataTemplateDataTemplate6));
            resources.Add("ChildrenTemplate", new DataTemplate(LoadDataTemplateDataTemplate7));
            resources.Add("InvitePartnerTemplate", new DataTemplate(LoadDataTemplateDataTemplate8));
            resources.Add("AdditionalInfoTemplate", new DataTemplate(LoadDataTemplateDataTemplate9));
            resources.Add("NotificationsTemplate", new DataTemplate(LoadDataTemplateDataTemplate10));

            var templateSelector = new OnboardingTemplateSelector();
            templateSelector.CreateAccountTemplate = (DataTemplate)FindStaticResource("CreateAccountTemplate");
            templateSelector.VerifyAccountTemplate = (DataTemplate)FindStaticResource("VerifyAccountTemplate");
            templateSelector.CreatedJoinFamilyTemplate = (DataTemplate)FindStaticResource("CreatedJoinFamilyTemplate");
            templateSelector.PregnancyTemplate = (DataTemplate)FindStaticResource("PregnancyTemplate");
            templateSelector.ChildrenTemplate = (DataTemplate)FindStaticResource("ChildrenTemplate");
            templateSelector.InvitePartnerTemplate = (DataTemplate)FindStaticResource("InvitePartnerTemplate");
            templateSelector.AdditionalInfoTemplate = (DataTemplate)FindStaticResource("AdditionalInfoTemplate");
            templateSelector.NotificationTemplate = (DataTemplate)FindStaticResource("NotificationsTemplate");
            resources.Add("OnboardingTemplateSelector", templateSelector);

            Shell.SetTabBarIsVisible(this, false);

            pageGrid.RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star));
            pageGrid.SetValue(VisualElement.StyleProperty, FindStaticResource("PageGrid160Style"));

            headerGrid.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(new GridLength(60d)),
                new ColumnDefinition(new GridLength(1d, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(4d, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(1d, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(60d)));
            headerGrid.HeightRequest = 50d;

            backLabel.WidthRequest = 50d;
            backLabel.HeightRequest = 50d;
            backLabel.Margin = new Thickness(0d, 4d, 0d, 0d);
            backLabel.HorizontalOptions = LayoutOptions.Start;
            backLabel.HorizontalTextAlignment = TextAlignment.Start;
            backLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(OnboardingTemplateViewModel.ShowBackButton));
            backLabel.TextColor = AppColors.Primary500Color;
            backLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelIconBaseStyle"));
            backLabel.FontSize = 30d;
            backLabel.Text = "\uEA0A";
            backLabel.VerticalOptions = LayoutOptions.Fill;
            backLabel.VerticalTextAlignment = TextAlignment.Start;
            backTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(OnboardingTemplateViewModel.NavBackCommand));
            backLabel.GestureRecognizers.Add(backTapGestureRecognizer);
            headerGrid.Children.Add(backLabel);

            Grid.SetColumn(progressLine, 2);
            progressLine.SetBinding(VisualElement.IsVisibleProperty, nameof(OnboardingTemplateViewModel.ShowProgressIndicator));
            progressLine.SetBinding(TmProgressLine.CurrentStepProperty, nameof(OnboardingTemplateViewModel.CurrentIndex));
            progressLine.Margin = new Thickness(0d, 0d, 0d, 0d);
            progressLine.SetBinding(TmProgressLine.TotalStepsProperty, "Templates.Count");
            progressLine.SetValue(VisualElement.StyleProperty, FindStaticResource("ProgressLineDefaultStyle"));
            headerGrid.Children.Add(progressLine);
            pageGrid.Children.Add(headerGrid);

            Grid.SetRow(scrollView, 1);
            scrollView.Margin = new Thickness(0d, -8d, 0d, 0d);
            scrollView.SetBinding(KeyboardAlignedScrollView.AlignedScrollViewProperty, nameof(OnboardingTemplateViewModel.AlignedScrollView));
            scrollView.SetValue(VisualElement.StyleProperty, FindStaticResource("ScrollViewBaseStyle"));

            contentGrid.RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto));

            swipeUpGestureRecognizer.Direction = SwipeDirection.Up;
            swipeUpGestureRecognizer.Swiped += SwipeGestureRecognizer_Swiped;
            contentGrid.GestureRecognizers.Add(swipeUpGestureRecognizer);

            swipeBackGestureRecognizer.Direction = SwipeDirection.Right;
            swipeBackGestureRecognizer.SetBinding(SwipeGestureRecognizer.CommandProperty,
                new Binding(nameof(OnboardingTemplateViewModel.TemplateSwipeBackCommand),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(OnboardingTemplateViewModel))));
            contentGrid.GestureRecognizers.Add(swipeBackGestureRecognizer);

            templatedContentPresenter.SetValue(TmTemplatedContentPresenter.SelectFirstInputControlProperty, true);
            templatedContentPresenter.SetBinding(TmTemplatedContentPresenter.DataProperty, nameof(OnboardingTemplateViewModel.SelectedTemplateType));
            templatedContentPresenter.SetValue(TmTemplatedContentPresenter.DataTemplateSelectorProperty, FindStaticResource("OnboardingTemplateSelector"));
            contentGrid.Children.Add(templatedContentPresenter);

            Grid.SetRow(nextButton, 1);
            nextButton.Margin = new Thickness(0d);
            nextButton.SetValue(TmButton.ControlStyleProperty, FindStaticResource("ButtonStyleLargePrimary"));
            nextButton.SetValue(TmButton.AddTapDelayProperty, false);
            nextButton.IsVisible = true;
            nextButton.SetBinding(TmButton.CommandProperty, nameof(OnboardingTemplateViewModel.TemplateNextCommand));
            nextButton.IsEnabled = true;
            nextButton.SetBinding(TmButton.IsValidProperty, nameof(OnboardingTemplateViewModel.IsValid));
            nextButton.SetBinding(TmButton.TitleTextProperty, nameof(OnboardingTemplateViewModel.NextButtonTitle));
            contentGrid.Children.Add(nextButton);

            Grid.SetRow(skipButton, 2);
            skipButton.Margin = new Thickness(0d, 16d, 0d, 0d);
            skipButton.SetValue(TmButton.ControlStyleProperty, FindStaticResource("ButtonStyleLargePrimaryTransparent"));
            skipButton.SetBinding(VisualElement.IsVisibleProperty, nameof(OnboardingTemplateViewModel.ShowSkipButton));
            skipButton.SetBinding(TmButton.CommandProperty, nameof(OnboardingTemplateViewModel.TemplateSkipCommand));
            skipButton.IsEnabled = true;
            skipButton.SetValue(TmButton.IsValidProperty, true);
            skipButton.SetValue(TmButton.AddTapDelayProperty, false);
            skipButton.SetBinding(TmButton.TitleTextProperty, nameof(OnboardingTemplateViewModel.SkipButtonTitle));
            contentGrid.Children.Add(skipButton);

            scrollView.Content = contentGrid;
            pageGrid.Children.Add(scrollView);
            Content = pageGrid;
        }

        private object FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources.TryGetValue(key, out value) == true)
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        private object LoadDataTemplateDataTemplate3() => LoadCreateAccountTemplate();

        private object LoadDataTemplateDataTemplate4() => CreateConfirmEmailTemplate().CreateContent();

        private object LoadDataTemplateDataTemplate5()
        {
            var layout = new VerticalStackLayout { Spacing = 16d };
            var title = new Label { HorizontalTextAlignment = TextAlignment.Center, Style = FindStyle("LabelStyleBoldLarge") };
            title.SetBinding(Label.TextProperty, "MainTitle");
            var subTitle = new Label { HorizontalTextAlignment = TextAlignment.Center, Style = FindStyle("LabelStyleNormalMedium") };
            subTitle.SetBinding(Label.TextProperty, "SubTitle");
            var joinButton = new TmButton { IsValid = true };
            joinButton.SetValue(TmButton.ControlStyleProperty, FindTemplateResource("ButtonStyleLargePrimary"));
            joinButton.SetValue(TmButton.TitleTextProperty, AppResources.Join_The_Family);
            joinButton.SetBinding(VisualElement.IsVisibleProperty, "ShowJoinFamily");
            joinButton.SetBinding(TmButton.CommandProperty, TemplateCommandBinding(nameof(OnboardingTemplateViewModel.JoinFamilyCommand)));
            layout.Children.Add(title);
            layout.Children.Add(subTitle);
            layout.Children.Add(joinButton);
            return layout;
        }

        private object LoadDataTemplateDataTemplate6() => new TemplateLoader().LoadDataTemplate();

        private object LoadDataTemplateDataTemplate7()
        {
            var layout = new VerticalStackLayout { Spacing = 16d };
            layout.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Style = FindStyle("LabelStyleBabyLarge"), Text = AppResources.Do_You_Have_Kids });
            layout.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Style = FindStyle("LabelStyleNormalMedium"), Text = AppResources.Add_Your_Children_and_You_Can_Follow_Their_Development_And_More });
            var children = new VerticalStackLayout { Spacing = 16d };
            children.SetBinding(BindableLayout.ItemsSourceProperty, "Children");
            BindableLayout.SetItemTemplate(children, new DataTemplate(LoadChildDataTemplate));
            layout.Children.Add(children);
            var addButton = new TmButton { IsValid = true };
            addButton.SetValue(TmButton.ControlStyleProperty, FindTemplateResource("ButtonStyleSmallPrimary"));
            addButton.SetValue(TmButton.TitleTextProperty, AppResources.Plus_Add_More_Children);
            addButton.SetBinding(TmButton.CommandProperty, "AddChildCommand");
            layout.Children.Add(addButton);
            return layout;
        }

        private object LoadDataTemplateDataTemplate8() => CreateInvitePartnerTemplate();

        private object LoadDataTemplateDataTemplate9() => LoadAdditionalInfoTemplate();

        private object LoadDataTemplateDataTemplate10()
        {
            var layout = new VerticalStackLayout { Spacing = 16d };
            layout.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Style = FindStyle("LabelStyleBoldLarge"), Text = AppResources.Can_We_Send_You_Notices });
            layout.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Style = FindStyle("LabelStyleNormalMedium"), Text = AppResources.Super_Handy_Reminders_For_You_And_More });
            return layout;
        }

        private Grid LoadCreateAccountTemplate()
        {
            // Eight auto-height rows, used in order: title, first name, last name, e-mail, phone,
            // password, agreement, terms text.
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

            // A name scope of its own is attached to the grid because it is built in code rather than
            // from XAML, so the names registered below resolve within this template only.
            var nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);

            // Registers the element in the grid's scope and fills StyleId only when it is still null,
            // so a StyleId already set is kept.
            void RegisterName(Element element, string name)
            {
                ((INameScope)nameScope).RegisterName(name, element);
                element.StyleId ??= name;
            }

            TmEntry CreateEntry(string field, TextContentTypeEnum? contentType)
            {
                var entry = new TmEntry();
                // Binds to "{field}.Errors" and "{field}.Value" on the current BindingContext, so that
                // context must expose a property per field name that carries both Value and Errors.
                entry.SetBinding(TmEntry.EntryErrorTextProperty, new Binding($"{field}.Errors", converter: (IValueConverter)GetResource("TmFirstValidationErrorConverter")));
                entry.SetValue(TmEntry.ControlStyleProperty, GetResource("EntryDefaultStyle"));
                entry.SetBinding(TmEntry.TextProperty, new Binding($"{field}.Value", BindingMode.TwoWay));
                // Each text change runs TemplateValidateStepCommand on the ancestor
                // OnboardingTemplateViewModel, so the step is re-validated on every keystroke.
                entry.SetBinding(TmEntry.TextChangeCommandProperty, TemplateCommandBinding("TemplateValidateStepCommand"));
                if (contentType.HasValue)
                {
                    entry.SetValue(TmEntry.TextContentTypeProperty, contentType.Value);
                }
                return entry;
            }

            Span CreateSpan(string styleKey, string text, string tapCommand = null)
            {
                var span = new Span
                {
                    Style = (Style)GetResource(styleKey),
                    Text = text
                };
                // A span without a command stays plain, with no gesture and no underline.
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

            // The first name entry is not registered in the name scope, unlike the other entries.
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
            // The phone title is bound rather than a fixed resource, so it can change at runtime.
            entryPhone.SetBinding(TmEntry.EntryTitleProperty, new Binding("CellPhoneTitle"));
            entryPhone.SetValue(TmEntry.KeyboardProperty, Keyboard.Telephone);
            entryPhone.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
            // Unlike the other entries, which use a fixed mode of 1, the phone entry's validation
            // display mode comes from the binding context.
            entryPhone.SetBinding(TmEntry.ShowValidationMessagesModeProperty, new Binding("CellPhoneValidateType"));
            grid.Add(entryPhone, 0, 4);

            var entryPassword = CreateEntry("Password", null);
            RegisterName(entryPassword, "EntryPassword");
            entryPassword.SetBinding(TmEntry.EntryInfoTextProperty, new Binding("PasswordPlaceHolder"));
            entryPassword.SetValue(TmEntry.EntryTitleProperty, AppResources.Password);
            entryPassword.SetValue(TmEntry.IsPasswordProperty, true);
            entryPassword.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Done);
            entryPassword.SetValue(TmEntry.ShowPasswordToggleProperty, true);
            entryPassword.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
            grid.Add(entryPassword, 0, 5);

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
            // Ticking or unticking the agreement re-runs step validation, the same as the text
            // entries.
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

            // The spans alternate plain and bold text; only the bold ones are tappable and get
            // underlined, each bound to its own command: member terms, then two privacy policies.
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

            // The terms label is wrapped in a grid of its own before being put in row 7.
            var termsGrid = new Grid();
            termsGrid.Add(termsLabel);
            grid.Add(termsGrid, 0, 7);

            return grid;
        }

        /// <summary>
        /// Commands are looked up on the nearest ancestor whose BindingContext is an
        /// OnboardingTemplateViewModel, not on the entry's own BindingContext, which holds the field
        /// objects.
        /// </summary>
        private static Binding TemplateCommandBinding(string path)
        {
            return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(OnboardingTemplateViewModel)));
        }

        /// <summary>
        /// Resources on this page win over application-wide resources; a key found in neither makes the
        /// indexer throw.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateConfirmEmailTemplate()
        {
            // The factory runs for each created item, so every item gets its own grid.
            return new DataTemplate(() =>
            {
                // The two star rows above and below split the spare height, which centres the content
                // vertically. Row 1 keeps the image at a fixed 140 high, and rows 2–5 hold the labels
                // in order.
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

                // The negative top margin pulls the address up under the sent-to line.
                var emailLabel = new Label
                {
                    Margin = new Thickness(0, -8, 0, 8),
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = FindStyle("LabelStyleBoldMedium"),
                };
                // The template's own binding context is the item being shown, so the address is read
                // from the nearest ancestor whose binding context is an OnboardingTemplateViewModel;
                // without such an ancestor the label stays empty.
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

        /// <summary>
        /// Page resources win over application resources. This returns null when the key is missing or
        /// isn't a Style, which leaves the control unstyled.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources.TryGetValue(key, out var value))
            {
                return value as Style;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }

            return null;
        }

        private sealed partial class TemplateLoader
        {
            /// <summary>
            /// Builds the onboarding step as one Grid and returns it as object for the template
            /// host. Each child is configured before it is added, and the border gets its content
            /// before it joins the grid. Every child must carry an explicit Grid.Row, because a
            /// child without one falls into row 0 and overlaps the title.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The style is looked up by key in the application resources at load time. The
                // indexer throws KeyNotFoundException if the key is missing, so renaming any
                // resource key used in this method breaks the whole template. The outer grid has
                // ten rows. Only rows 0 to 5 are filled here. Row 6 is the only Star row, so it
                // takes all spare height and pushes rows 7 to 9 to the bottom. Anything placed in
                // rows 7 to 9 therefore sits at the foot of the page, whatever the content above.
                global::Microsoft.Maui.Controls.Grid content = new global::Microsoft.Maui.Controls.Grid();
                ((global::Microsoft.Maui.Controls.BindableObject)content).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["GridOnboardingTemplateStyleBase"]);
                ((global::Microsoft.Maui.Controls.Grid)content).ColumnDefinitions = new global::Microsoft.Maui.Controls.ColumnDefinitionCollection()
                {new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star)};
                ((global::Microsoft.Maui.Controls.Grid)content).RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection()
                {new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto)};
                // The title has zero margin so its spacing comes only from the style.
                global::Microsoft.Maui.Controls.Label label = new global::Microsoft.Maui.Controls.Label();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 0);
                    ((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, default(global::Microsoft.Maui.Thickness));
                    ((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.Center);
                    ((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["LabelStyleBabyLarge"]);
                    ((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, global::GarriTix.Resources.Translations.AppResources.Are_You_Expecting_Children);
                }
                ((global::Microsoft.Maui.Controls.Grid)content).Children.Add((global::Microsoft.Maui.IView)label);
                // VerticalOptions Start keeps the subtitle at the top of its row if the row gets
                // more height than the text needs.
                global::Microsoft.Maui.Controls.Label label2 = new global::Microsoft.Maui.Controls.Label();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)label2).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
                    ((global::Microsoft.Maui.Controls.BindableObject)label2).SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, default(global::Microsoft.Maui.Thickness));
                    ((global::Microsoft.Maui.Controls.BindableObject)label2).SetValue(global::Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.Center);
                    ((global::Microsoft.Maui.Controls.BindableObject)label2).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["LabelStyleNormalMedium"]);
                    ((global::Microsoft.Maui.Controls.BindableObject)label2).SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, global::GarriTix.Resources.Translations.AppResources.Enter_Your_Babys_Estimated_Date_Of_Birth_And_More);
                    ((global::Microsoft.Maui.Controls.BindableObject)label2).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
                }
                ((global::Microsoft.Maui.Controls.Grid)content).Children.Add((global::Microsoft.Maui.IView)label2);
                // Date is bound TwoWay to ChildDate, so picking a date writes back into the page's
                // binding context. DateChangeCommand is resolved differently. It walks up the tree
                // to the nearest ancestor whose BindingContext is an OnboardingTemplateViewModel.
                // That lets validation reach the page view model even where this element's own
                // context differs. If no such ancestor exists, the command binding stays unset and
                // date changes are not validated.
                global::EvriLia.Maui.Controls.TmDatePicker tmDatePicker = new global::EvriLia.Maui.Controls.TmDatePicker();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)tmDatePicker).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 2);
                    ((global::Microsoft.Maui.Controls.BindableObject)tmDatePicker).SetBinding(global::EvriLia.Maui.Controls.TmDatePicker.DateProperty, new global::Microsoft.Maui.Controls.Binding("ChildDate", global::Microsoft.Maui.Controls.BindingMode.TwoWay));
                    ((global::Microsoft.Maui.Controls.BindableObject)tmDatePicker).SetBinding(global::EvriLia.Maui.Controls.TmDatePicker.DateChangeCommandProperty, new global::Microsoft.Maui.Controls.Binding("ValidateInputCommand", source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::GarriTix.ViewModels.OnBoarding.OnboardingTemplateViewModel))));
                    ((global::Microsoft.Maui.Controls.BindableObject)tmDatePicker).SetValue(global::EvriLia.Maui.Controls.TmDatePicker.EntryTitleProperty, global::GarriTix.Resources.Translations.AppResources.Estimated_Date_Of_Birth);
                    ((global::Microsoft.Maui.Controls.BindableObject)tmDatePicker).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["DatePickerDefaultStyle"]);
                }
                ((global::Microsoft.Maui.Controls.Grid)content).Children.Add((global::Microsoft.Maui.IView)tmDatePicker);
                // This label and the row of options below are bound to the same ShowCarryOptions
                // flag, so the question and its answers appear and disappear together. Their rows
                // are Auto, so when both are hidden, rows 3 and 4 collapse to zero height.
                global::Microsoft.Maui.Controls.Label label3 = new global::Microsoft.Maui.Controls.Label();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)label3).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 3);
                    ((global::Microsoft.Maui.Controls.BindableObject)label3).SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new global::Microsoft.Maui.Controls.Binding("ShowCarryOptions"));
                    ((global::Microsoft.Maui.Controls.BindableObject)label3).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["LabelStyleBoldMicro"]);
                    ((global::Microsoft.Maui.Controls.BindableObject)label3).SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, global::GarriTix.Resources.Translations.AppResources.Who_Carries_The_Baby);
                    ((global::Microsoft.Maui.Controls.BindableObject)label3).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
                }
                ((global::Microsoft.Maui.Controls.Grid)content).Children.Add((global::Microsoft.Maui.IView)label3);
                // The fixed height of 50 keeps the tap area stable whatever the label font size.
                // The spacing of 4 separates each button from its label.
                global::Microsoft.Maui.Controls.HorizontalStackLayout horizontalStackLayout = new global::Microsoft.Maui.Controls.HorizontalStackLayout();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)horizontalStackLayout).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 4);
                    ((global::Microsoft.Maui.Controls.BindableObject)horizontalStackLayout).SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 50.0);
                    ((global::Microsoft.Maui.Controls.BindableObject)horizontalStackLayout).SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 4.0);
                    ((global::Microsoft.Maui.Controls.BindableObject)horizontalStackLayout).SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new global::Microsoft.Maui.Controls.Binding("ShowCarryOptions"));
                    ((global::Microsoft.Maui.Controls.BindableObject)horizontalStackLayout).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
                    // The whole row is the single tap target. Every child below is
                    // InputTransparent, so a tap anywhere on the buttons or labels reaches this
                    // recognizer and runs CarrySwitchCommand. If InputTransparent is removed from
                    // a child, that child swallows the tap and the command never fires.
                    global::Microsoft.Maui.Controls.TapGestureRecognizer tapGestureRecognizer = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
                    {
                        ((global::Microsoft.Maui.Controls.BindableObject)tapGestureRecognizer).SetBinding(global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty, new global::Microsoft.Maui.Controls.Binding("CarrySwitchCommand"));
                    }
                    ((global::Microsoft.Maui.Controls.View)horizontalStackLayout).GestureRecognizers.Add((global::Microsoft.Maui.Controls.IGestureRecognizer)tapGestureRecognizer);
                    // This radio button only displays state. It cannot be tapped, so its checked
                    // state changes only through the ICarryTheBaby binding. Both buttons share the
                    // group name "privacy". Checking one therefore unchecks the other inside the
                    // same group scope, so the view model should not set both flags true at once.
                    global::Microsoft.Maui.Controls.RadioButton radioButton = new global::Microsoft.Maui.Controls.RadioButton();
                    {
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton).SetValue(global::Microsoft.Maui.Controls.VisualElement.InputTransparentProperty, true);
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton).SetValue(global::Microsoft.Maui.Controls.RadioButton.GroupNameProperty, "privacy");
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton).SetBinding(global::Microsoft.Maui.Controls.RadioButton.IsCheckedProperty, new global::Microsoft.Maui.Controls.Binding("ICarryTheBaby"));
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["RadiobuttonBarBaseStyle"]);
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                    }
                    ((global::Microsoft.Maui.Controls.Layout)horizontalStackLayout).Children.Add((global::Microsoft.Maui.IView)radioButton);
                    // LineHeight 1.0 and zero margin keep the label text aligned with the radio
                    // button, which is centred vertically.
                    global::Microsoft.Maui.Controls.Label label4 = new global::Microsoft.Maui.Controls.Label();
                    {
                        ((global::Microsoft.Maui.Controls.BindableObject)label4).SetValue(global::Microsoft.Maui.Controls.VisualElement.InputTransparentProperty, true);
                        ((global::Microsoft.Maui.Controls.BindableObject)label4).SetValue(global::Microsoft.Maui.Controls.Label.LineHeightProperty, 1.0);
                        ((global::Microsoft.Maui.Controls.BindableObject)label4).SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, default(global::Microsoft.Maui.Thickness));
                        ((global::Microsoft.Maui.Controls.BindableObject)label4).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["LabelStyleNormalMedium"]);
                        ((global::Microsoft.Maui.Controls.BindableObject)label4).SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, global::GarriTix.Resources.Translations.AppResources.I);
                    }
                    ((global::Microsoft.Maui.Controls.Layout)horizontalStackLayout).Children.Add((global::Microsoft.Maui.IView)label4);
                    // This is the partner choice, driven by PartnerCarryTheBaby. It must keep the
                    // same group name as the first button, or both could show as checked together.
                    global::Microsoft.Maui.Controls.RadioButton radioButton2 = new global::Microsoft.Maui.Controls.RadioButton();
                    {
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton2).SetValue(global::Microsoft.Maui.Controls.VisualElement.InputTransparentProperty, true);
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton2).SetValue(global::Microsoft.Maui.Controls.RadioButton.GroupNameProperty, "privacy");
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton2).SetBinding(global::Microsoft.Maui.Controls.RadioButton.IsCheckedProperty, new global::Microsoft.Maui.Controls.Binding("PartnerCarryTheBaby"));
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton2).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["RadiobuttonBarBaseStyle"]);
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton2).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                    }
                    ((global::Microsoft.Maui.Controls.Layout)horizontalStackLayout).Children.Add((global::Microsoft.Maui.IView)radioButton2);
                    global::Microsoft.Maui.Controls.Label label5 = new global::Microsoft.Maui.Controls.Label();
                    {
                        ((global::Microsoft.Maui.Controls.BindableObject)label5).SetValue(global::Microsoft.Maui.Controls.VisualElement.InputTransparentProperty, true);
                        ((global::Microsoft.Maui.Controls.BindableObject)label5).SetValue(global::Microsoft.Maui.Controls.Label.LineHeightProperty, 1.0);
                        ((global::Microsoft.Maui.Controls.BindableObject)label5).SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, default(global::Microsoft.Maui.Thickness));
                        ((global::Microsoft.Maui.Controls.BindableObject)label5).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["LabelStyleNormalMedium"]);
                        ((global::Microsoft.Maui.Controls.BindableObject)label5).SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, global::GarriTix.Resources.Translations.AppResources.My_Partner_Friend);
                    }
                    ((global::Microsoft.Maui.Controls.Layout)horizontalStackLayout).Children.Add((global::Microsoft.Maui.IView)label5);
                }
                ((global::Microsoft.Maui.Controls.Grid)content).Children.Add((global::Microsoft.Maui.IView)horizontalStackLayout);
                // The border sits in row 5, which is Auto, so it is only as tall as the inner grid
                // needs.
                global::Microsoft.Maui.Controls.Border border = new global::Microsoft.Maui.Controls.Border();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)border).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 5);
                    ((global::Microsoft.Maui.Controls.BindableObject)border).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["StandardBorderJustRundCornerStyle"]);
                }
                // The rows are Star, Auto, Auto, Star. The two Star rows share the leftover height
                // equally, so the label and button stay vertically centred inside the border. The
                // columns are Star, Auto, Star for the same reason horizontally: the button sits
                // in column 1 and keeps its natural width.
                global::Microsoft.Maui.Controls.Grid grid = new global::Microsoft.Maui.Controls.Grid();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)grid).SetValue(global::Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty, new global::Microsoft.Maui.Controls.ColumnDefinitionCollection()
                    {new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star)});
                    ((global::Microsoft.Maui.Controls.BindableObject)grid).SetValue(global::Microsoft.Maui.Controls.Grid.RowDefinitionsProperty, new global::Microsoft.Maui.Controls.RowDefinitionCollection()
                    {new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Star)});
                    ((global::Microsoft.Maui.Controls.BindableObject)grid).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                    // This label spans all three columns so it can wrap across the full width,
                    // while the button stays in the middle column only. With a top and side margin
                    // of 35 and a bottom margin of 10, combined with the button's top margin of
                    // 10, the gap between text and button is 20.
                    global::Microsoft.Maui.Controls.Label label6 = new global::Microsoft.Maui.Controls.Label();
                    {
                        ((global::Microsoft.Maui.Controls.BindableObject)label6).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
                        ((global::Microsoft.Maui.Controls.BindableObject)label6).SetValue(global::Microsoft.Maui.Controls.Grid.ColumnSpanProperty, 3);
                        ((global::Microsoft.Maui.Controls.BindableObject)label6).SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(35, 35, 35, 10));
                        ((global::Microsoft.Maui.Controls.BindableObject)label6).SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                        ((global::Microsoft.Maui.Controls.BindableObject)label6).SetValue(global::Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.Center);
                        ((global::Microsoft.Maui.Controls.BindableObject)label6).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["LabelStyleNormalMedium"]);
                        ((global::Microsoft.Maui.Controls.BindableObject)label6).SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, global::GarriTix.Resources.Translations.AppResources.Not_Sure_About_Your_Due_Date_Calculate_Your_Due_Date_Here);
                    }
                    ((global::Microsoft.Maui.Controls.Layout)grid).Children.Add((global::Microsoft.Maui.IView)label6);
                    // IsValid is fixed to true, so this button is never shown in an invalid state
                    // by this view. Whether it can be used depends only on
                    // HelpCalculateDueDateCommand. The margins mirror the label's, with 35 below
                    // and at the sides.
                    global::EvriLia.Maui.Controls.TmButton tmButton = new global::EvriLia.Maui.Controls.TmButton();
                    {
                        ((global::Microsoft.Maui.Controls.BindableObject)tmButton).SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(35, 10, 35, 35));
                        ((global::Microsoft.Maui.Controls.BindableObject)tmButton).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 2);
                        ((global::Microsoft.Maui.Controls.BindableObject)tmButton).SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
                        ((global::Microsoft.Maui.Controls.BindableObject)tmButton).SetValue(global::EvriLia.Maui.Controls.TmButton.ControlStyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["ButtonStyleSmallPrimary"]);
                        ((global::Microsoft.Maui.Controls.BindableObject)tmButton).SetBinding(global::EvriLia.Maui.Controls.TmButton.CommandProperty, new global::Microsoft.Maui.Controls.Binding("HelpCalculateDueDateCommand"));
                        ((global::Microsoft.Maui.Controls.BindableObject)tmButton).SetValue(global::EvriLia.Maui.Controls.TmButton.IsValidProperty, true);
                        ((global::Microsoft.Maui.Controls.BindableObject)tmButton).SetValue(global::EvriLia.Maui.Controls.TmButton.TitleTextProperty, global::GarriTix.Resources.Translations.AppResources.Do_You_Need_Help_To_Calculate);
                    }
                    ((global::Microsoft.Maui.Controls.Layout)grid).Children.Add((global::Microsoft.Maui.IView)tmButton);
                }
                // The grid becomes the border's content before the border is added to the page, so
                // the border is complete when it joins the tree.
                border.Content = grid;
                ((global::Microsoft.Maui.Controls.Layout)content).Children.Add((global::Microsoft.Maui.IView)border);
                // The caller receives the root Grid. All bindings above are relative, so they
                // resolve against whatever BindingContext the caller assigns later.
                return content;
            }
        }

        /// <summary>
        /// Builds one child row: name entry and birth-date picker share the top row, and the remove
        /// icon and text sit under the picker, right-aligned. The returned grid is unparented, so it
        /// can be used as a DataTemplate factory.
        /// </summary>
        private object LoadChildDataTemplate()
        {
          var __rootView = new global::Microsoft.Maui.Controls.Grid();
          __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
          __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
          __rootView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
          __rootView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
          var entry = new EvriLia.Maui.Controls.TmEntry();
          // FindTemplateResource can return null, so this style is applied only if the key is found in
          // the page or application resources.
          entry.SetValue(global::EvriLia.Maui.Controls.TmEntry.ControlStyleProperty, FindTemplateResource("EntryDefaultStyle"));
          entry.EntryTitle = global::GarriTix.Resources.Translations.AppResources.Name;
          {
            var binding = new global::Microsoft.Maui.Controls.Binding("ChildName");
            entry.SetBinding(global::EvriLia.Maui.Controls.TmEntry.TextProperty, binding);
          }
          {
            // The command comes from the page-level OnboardingTemplateViewModel, found by walking up
            // the tree, so every edit in any row revalidates the whole step.
            var binding = new global::Microsoft.Maui.Controls.Binding("TemplateValidateStepCommand", source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::GarriTix.ViewModels.OnBoarding.OnboardingTemplateViewModel)));
            entry.SetBinding(global::EvriLia.Maui.Controls.TmEntry.TextChangeCommandProperty, binding);
          }
          __rootView.Children.Add(entry);
          var datePicker = new global::EvriLia.Maui.Controls.TmDatePicker();
          datePicker.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
          datePicker.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(2d, 0d));
          {
            // TwoWay is set explicitly so that a date the user picks is written back to the row's
            // BirthDate.
            var binding = new global::Microsoft.Maui.Controls.Binding("BirthDate", global::Microsoft.Maui.Controls.BindingMode.TwoWay);
            datePicker.SetBinding(global::EvriLia.Maui.Controls.TmDatePicker.DateProperty, binding);
          }
          {
            var binding = new global::Microsoft.Maui.Controls.Binding("TemplateValidateStepCommand", source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::GarriTix.ViewModels.OnBoarding.OnboardingTemplateViewModel)));
            datePicker.SetBinding(global::EvriLia.Maui.Controls.TmDatePicker.DateChangeCommandProperty, binding);
          }
          datePicker.EntryTitle = global::GarriTix.Resources.Translations.AppResources.Date_Of_Birth;
          {
            // Binding the upper limit to DateToDay is what keeps a date of birth from being set in the
            // future; the picker itself does not enforce this.
            var binding = new global::Microsoft.Maui.Controls.Binding("DateToDay");
            datePicker.SetBinding(global::EvriLia.Maui.Controls.TmDatePicker.MaximumDateProperty, binding);
          }
          // Casts the looked-up value to Style, so the resource stored under this key has to be a
          // Style or this line throws.
          datePicker.Style = (global::Microsoft.Maui.Controls.Style)FindTemplateResource("DatePickerDefaultStyle");
          __rootView.Children.Add(datePicker);
          var horizontalStackLayout = new global::Microsoft.Maui.Controls.HorizontalStackLayout();
          horizontalStackLayout.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
          horizontalStackLayout.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
          horizontalStackLayout.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
          var label = new global::Microsoft.Maui.Controls.Label();
          label.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
          label.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(2d, 7d, 2d, 0d));
          label.SetValue(global::Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.End);
          {
            // The icon and the text bind to the same flag, so they always show or hide together.
            var binding = new global::Microsoft.Maui.Controls.Binding("ShowRemove");
            label.SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, binding);
          }
          label.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, EvriLia.Maui.Resources.Theming.AppColors.Primary500Color);
          label.Style = (global::Microsoft.Maui.Controls.Style)FindTemplateResource("LabelStyleIconFontSmall");
          // Icon-font glyph; it renders as intended only with the icon font set by the
          // LabelStyleIconFontSmall style.
          label.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "\uEA1B");
          label.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
          label.SetValue(global::Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.Center);
          {
            var tapGestureRecognizer = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
            {
              // The remove command is looked up on the nearest ancestor whose BindingContext is a
              // ChildrenTemplateModel, not on the row's own item. If that type is absent from the
              // ancestor chain, the binding stays unresolved and tapping does nothing.
              var binding = new global::Microsoft.Maui.Controls.Binding("RemoveChildCommand", source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::GarriTix.ViewModels.OnBoarding.ChildrenTemplateModel)));
              tapGestureRecognizer.SetBinding(global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty, binding);
            }
            {
              // The path "." passes the row's own item as the parameter, so the command knows which
              // child to remove from the list.
              var binding = new global::Microsoft.Maui.Controls.Binding(".");
              tapGestureRecognizer.SetBinding(global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandParameterProperty, binding);
            }
            label.GestureRecognizers.Add(tapGestureRecognizer);
          }
          horizontalStackLayout.Children.Add(label);
          var label1 = new global::Microsoft.Maui.Controls.Label();
          label1.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(0d, 4d, 5d, 0d));
          label1.SetValue(global::Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.End);
          {
            var binding = new global::Microsoft.Maui.Controls.Binding("ShowRemove");
            label1.SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, binding);
          }
          label1.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, EvriLia.Maui.Resources.Theming.AppColors.Primary500Color);
          label1.Style = (global::Microsoft.Maui.Controls.Style)FindTemplateResource("LabelStyleNormalSmall");
          label1.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, global::GarriTix.Resources.Translations.AppResources.Remove);
          label1.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
          label1.SetValue(global::Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.Center);
          {
            var tapGestureRecognizer = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
            {
              // Same binding as the icon, so tapping either the icon or the text removes the same
              // child.
              var binding = new global::Microsoft.Maui.Controls.Binding("RemoveChildCommand", source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::GarriTix.ViewModels.OnBoarding.ChildrenTemplateModel)));
              tapGestureRecognizer.SetBinding(global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty, binding);
            }
            {
              var binding = new global::Microsoft.Maui.Controls.Binding(".");
              tapGestureRecognizer.SetBinding(global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandParameterProperty, binding);
            }
            label1.GestureRecognizers.Add(tapGestureRecognizer);
          }
          horizontalStackLayout.Children.Add(label1);
          __rootView.Children.Add(horizontalStackLayout);
          return __rootView;
        }

        /// <summary>
        /// Looks in the page's resources first, then in the application's, so a page-level key
        /// overrides an app-wide key with the same name. Returns null when neither has the key.
        /// </summary>
        private object FindTemplateResource(string key)
        {
          if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
          if (global::Microsoft.Maui.Controls.Application.Current != null && global::Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue(key, out value))
            return value;
          return null;
        }

        private Grid CreateInvitePartnerTemplate()
        {
            // Nine rows; rows 2 and 6 are left empty, and row 6 is the only star row, so it
            // absorbs spare height and pushes rows 7 and 8 to the bottom. Rows 7 and 8 are not
            // filled in this method.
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
            // The negative bottom margin draws the label 15 units into the choice row below it,
            // keeping the caption close to the options.
            inviteLabel.Margin = new Thickness(0, 0, 0, -15);
            // The caption and the choice row are shown only when ShowSms is true. When it is
            // false, only the entry matching InviteMail or InviteSms is visible.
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

            var inviteTypeTap = new TapGestureRecognizer();
            // The whole row acts as one switch. Tapping anywhere on it runs
            // InViteTypeSwitchCommand, whichever option was touched.
            inviteTypeTap.SetBinding(TapGestureRecognizer.CommandProperty, "InViteTypeSwitchCommand");
            inviteTypeLayout.GestureRecognizers.Add(inviteTypeTap);

            var mailRadioButton = new RadioButton();
            // Both buttons share this group name, so at most one appears checked.
            mailRadioButton.GroupName = "privacy";
            // The radio buttons and labels ignore touches, so every tap reaches the recognizer on
            // the parent layout. The checked state changes only through InviteMail and InviteSms.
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

            var emailEntry = new TmEntry();
            Grid.SetRow(emailEntry, 5);
            emailEntry.Margin = new Thickness(3, 0, 3, 5);
            // Shows only the first error of Email.Errors. If the converter key is missing, the
            // "as" cast yields null and the binding runs without a converter.
            emailEntry.SetBinding(TmEntry.EntryErrorTextProperty, new Binding("Email.Errors", converter: FindTemplateResource("TmFirstValidationErrorConverter") as IValueConverter));
            emailEntry.SetValue(TmEntry.EntryPlaceholderProperty, "sample@mail.com");
            emailEntry.SetValue(TmEntry.ControlStyleProperty, FindTemplateResource("EntryDefaultStyle"));
            emailEntry.SetValue(TmEntry.EntryTitleProperty, AppResources.Your_Partners_Mail_Address);
            emailEntry.SetBinding(VisualElement.IsVisibleProperty, "InviteMail");
            emailEntry.SetValue(TmEntry.KeyboardProperty, Keyboard.Email);
            emailEntry.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Done);
            // Errors show while the user types. Together with ValidationOnTextChange, each edit
            // re-validates the step.
            emailEntry.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
            // TwoWay writes the typed text back to Email.Value, so the value is current when
            // TemplateValidateStepCommand runs.
            emailEntry.SetBinding(TmEntry.TextProperty, new Binding("Email.Value", BindingMode.TwoWay));
            // The command lives on the page's OnboardingTemplateViewModel, not on this step's
            // binding context, so the binding walks up to the nearest ancestor whose context has
            // that type. If no such ancestor exists, typing does not trigger step validation.
            emailEntry.SetBinding(TmEntry.TextChangeCommandProperty, new Binding("TemplateValidateStepCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(OnboardingTemplateViewModel))));
            emailEntry.SetValue(TmEntry.ValidationOnTextChangeProperty, true);
            grid.Children.Add(emailEntry);

            var cellPhoneEntry = new TmEntry();
            // Shares row 5 with the mail entry. Only one of them shows at a time, because
            // visibility follows InviteMail and InviteSms.
            Grid.SetRow(cellPhoneEntry, 5);
            cellPhoneEntry.Margin = new Thickness(3, 0, 3, 5);
            cellPhoneEntry.SetBinding(TmEntry.EntryErrorTextProperty, new Binding("CellPhone.Errors", converter: FindTemplateResource("TmFirstValidationErrorConverter") as IValueConverter));
            cellPhoneEntry.SetValue(TmEntry.EntryPlaceholderProperty, AppResources.Mobile_Phone_Placeholder_Info);
            cellPhoneEntry.SetValue(TmEntry.ControlStyleProperty, FindTemplateResource("EntryDefaultStyle"));
            cellPhoneEntry.SetValue(TmEntry.EntryTitleProperty, AppResources.Cell_Phone);
            cellPhoneEntry.SetBinding(VisualElement.IsVisibleProperty, "InviteSms");
            cellPhoneEntry.SetValue(TmEntry.KeyboardProperty, Keyboard.Telephone);
            cellPhoneEntry.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Done);
            cellPhoneEntry.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
            cellPhoneEntry.SetBinding(TmEntry.TextProperty, new Binding("CellPhone.Value", BindingMode.TwoWay));
            cellPhoneEntry.SetBinding(TmEntry.TextChangeCommandProperty, new Binding("TemplateValidateStepCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(OnboardingTemplateViewModel))));
            cellPhoneEntry.SetValue(TmEntry.TextContentTypeProperty, TextContentTypeEnum.Telephone);
            cellPhoneEntry.SetValue(TmEntry.ValidationOnTextChangeProperty, true);
            grid.Children.Add(cellPhoneEntry);

            var activityIndicator = new ActivityIndicator();
            // Spans rows 3 to 7, so the spinner overlays the invite choice and the entry fields.
            // It has no IsRunning binding here.
            Grid.SetRow(activityIndicator, 3);
            Grid.SetRowSpan(activityIndicator, 5);
            grid.Children.Add(activityIndicator);

            return grid;
        }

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

            // A fresh name scope on the grid lets each entry be registered by name without clashing
            // with names in the page's XAML scope; every RegisterName below must use a name unique
            // within this grid.
            INameScope nameScope = new NameScope();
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

            // Rows 2 and 3 stay empty, so as Auto rows they take no height; the entries start at row
            // 4.
            var entryAddress = new TmEntry { StyleId = "EntryAddress" };
            nameScope.RegisterName("EntryAddress", entryAddress);
            Grid.SetRow(entryAddress, 4);
            // The converter turns the field's error collection into one string, so only the first
            // validation error is shown under the entry.
            entryAddress.SetBinding(TmEntry.EntryErrorTextProperty, new Binding("Address.Errors", converter: GetStaticResource("TmFirstValidationErrorConverter") as IValueConverter));
            entryAddress.SetValue(TmEntry.ControlStyleProperty, GetStaticResource("EntryDefaultStyle"));
            entryAddress.SetBinding(TmEntry.EntryTitleProperty, new Binding("AddressTitle"));
            entryAddress.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
            entryAddress.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
            entryAddress.SetBinding(TmEntry.TextProperty, new Binding("Address.Value", BindingMode.TwoWay));
            entryAddress.SetBinding(TmEntry.TextChangeCommandProperty, CreateValidateStepBinding());
            entryAddress.SetValue(TmEntry.TextContentTypeProperty, TextContentTypeEnum.StreetAddress);
            grid.Children.Add(entryAddress);

            // The c/o address binds straight to CoAddress, not a .Value/.Errors pair, so it has no
            // error text and its title is a fixed resource string rather than a binding.
            var entryCoAddress = new TmEntry { StyleId = "EntryCoAddress" };
            nameScope.RegisterName("EntryCoAddress", entryCoAddress);
            Grid.SetRow(entryCoAddress, 5);
            entryCoAddress.SetValue(TmEntry.ControlStyleProperty, GetStaticResource("EntryDefaultStyle"));
            entryCoAddress.SetValue(TmEntry.EntryTitleProperty, AppResources.Co_Address);
            entryCoAddress.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
            entryCoAddress.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
            entryCoAddress.SetBinding(TmEntry.TextChangeCommandProperty, CreateValidateStepBinding());
            entryCoAddress.SetBinding(TmEntry.TextProperty, new Binding("CoAddress", BindingMode.TwoWay));
            grid.Children.Add(entryCoAddress);

            var entryPostCode = new TmEntry { StyleId = "EntryPostCode" };
            nameScope.RegisterName("EntryPostCode", entryPostCode);
            Grid.SetRow(entryPostCode, 6);
            entryPostCode.SetBinding(TmEntry.EntryErrorTextProperty, new Binding("PostalCode.Errors", converter: GetStaticResource("TmFirstValidationErrorConverter") as IValueConverter));
            entryPostCode.SetBinding(TmEntry.EntryPlaceholderProperty, new Binding("PostalCodePlaceholder"));
            entryPostCode.SetValue(TmEntry.ControlStyleProperty, GetStaticResource("EntryDefaultStyle"));
            entryPostCode.SetBinding(TmEntry.EntryTitleProperty, new Binding("PostalCodeTitle"));
            // A numeric keyboard only narrows what the soft keyboard offers; the value still passes
            // through PostalCode validation on every edit.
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
            // City is the last text field, so it uses Done while the earlier entries use Next.
            entryCity.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Done);
            entryCity.SetValue(TmEntry.ShowValidationMessagesModeProperty, 1);
            entryCity.SetBinding(TmEntry.TextProperty, new Binding("City.Value", BindingMode.TwoWay));
            entryCity.SetBinding(TmEntry.TextChangeCommandProperty, CreateValidateStepBinding());
            entryCity.SetValue(TmEntry.TextContentTypeProperty, TextContentTypeEnum.City);
            grid.Children.Add(entryCity);

            // Row 8 is the only Star row, so the picker's row takes the leftover height; rows 9 and 10
            // are Auto and stay empty here.
            var myLandPicker = new TmPicker { StyleId = "MyLandPicker" };
            nameScope.RegisterName("MyLandPicker", myLandPicker);
            Grid.SetRow(myLandPicker, 8);
            myLandPicker.SetValue(View.MarginProperty, new Thickness(0, 5, 0, 5));
            myLandPicker.SetValue(TmPicker.EntryTitleProperty, AppResources.Country);
            // Each item in PickerItems is shown by its Name property.
            myLandPicker.SetValue(TmPicker.ItemDisplayBindingProperty, "Name");
            myLandPicker.SetBinding(TmPicker.ItemsSourceProperty, new Binding("PickerItems"));
            myLandPicker.SetValue(TmPicker.ControlStyleProperty, GetStaticResource("PickerDefaultStyle"));
            // SelectedItem uses the property's default binding mode, unlike the entries, which state
            // TwoWay.
            myLandPicker.SetBinding(TmPicker.SelectedItemProperty, new Binding("SelectedPickerItem"));
            grid.Children.Add(myLandPicker);

            return grid;
        }

        /// <summary>
        /// All four entries bind their text-change command to the ancestor
        /// OnboardingTemplateViewModel's TemplateValidateStepCommand, not their own binding context, so
        /// any edit re-checks the whole step even though each field binds to a sub-object such as
        /// Address or City.
        /// </summary>
        private static Binding CreateValidateStepBinding()
        {
            return new Binding("TemplateValidateStepCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(OnboardingTemplateViewModel)));
        }

        /// <summary>
        /// Looks in the page's own resources first, then the application's; returns null when neither
        /// holds the key, so each "as Style" or converter cast above then yields null and the control
        /// keeps its default.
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
}
