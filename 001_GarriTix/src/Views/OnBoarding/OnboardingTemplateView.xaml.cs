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

namespace GarriTix.Views.OnBoarding
{
    public partial class OnboardingTemplateView : EvriLia.Maui.Views.TemplateBaseContentPage
    {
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
    }
}
