/*
 * Builds the phone layout of a family screen entirely in code: a family name and image, a
 * pregnancy entry, a children list, a partner entry and an invite block that can be accepted or
 * declined. The page constructor binds two page properties to the view model and declares the two
 * screen types it supports. It then stores a factory that creates a JAppearingLayout holding one
 * compact view and one expanded view. Each section of CompactMode reads MyFamilyViewModel members
 * through string binding paths, and taps and buttons call the view model's commands. ExpandedMode
 * adds no content of its own, and image sizes come from the constants at the end.
 */
using CommunityToolkit.Maui.Converters;
using JASM;
using GarriTix.Resources;
using GarriTix.Resources.Styles;
using GarriTix.Services.ApiService.Models;
using GarriTix.Services.Extensions;
using GarriTix.Services.Navigation.Displaying;
using GarriTix.ViewModels.Settings;
using GarriTix.Views.Controls;
using GarriTix.Views.ManagedChildren;
using GarriTix.Views.ManagedChildren.Details;
using GarriTix.Views.Managed_Partner.AddPartner;
using GarriTix.Views.Managed_Partner.InviteAccept;
using GarriTix.Views.Managed_Partner.InviteDeny;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Models;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Settings;

public partial class MyFamilyView : BaseContentPage
{
    /// <summary>
    /// Sets up bindings and the screen-mode factory only; no visual content for either mode is
    /// built here.
    /// </summary>
    public MyFamilyView()
    {
        // Loads the markup half of this partial class before any code-side bindings are added.
        InitializeComponent();

        // These paths name properties only, so they resolve against the page's BindingContext.
        // That context is expected to be a MyFamilyViewModel; a context without these properties
        // leaves both page properties at their defaults.
        this.SetBinding(ShowNavbarBackButtonProperty, nameof(MyFamilyViewModel.ShowNavbarBackButton), BindingMode.OneWay);
        // One-way: the page shows the busy state from IsLoading but never writes it back.
        this.SetBinding(IsBusyProperty, nameof(MyFamilyViewModel.IsLoading), BindingMode.OneWay);

        // Flags combined with bitwise OR so both types are declared at once; they match the types
        // that CompactMode and ExpandedMode pass to their base constructors.
        JAppearingModeScreenTypes = JAppearingModeScreenTypes.Compact1_Phone | JAppearingModeScreenTypes.Expanded2_Tablet_Unfolded;

        // Because this is a lambda, the layout and both mode views are created only when the
        // creator is invoked, not in the constructor; each invocation builds a fresh layout with
        // new views and new carriers.
        JScreenModeCreator = (() =>
        {
            // Each mode gets its own AppearingCarrier. The compact one starts with origin Y 1 and
            // progress 0, while the expanded one sets only progress 0 and leaves the origin at its
            // default.
            var layout = new JAppearingLayout(this,
                //COMPACT mode screen
                new CompactMode(this, new AppearingCarrier()
                {
                    AppearingOriginY = 1,
                    AppearingProgress = .0,
                }),
                //EXPANDED TABLET mode screen
                new ExpandedMode(this, new AppearingCarrier()
                {
                    AppearingProgress = .0
                })
            );

            return layout;
        });
    }

    #region Views

    /// <summary>
    /// Builds the whole phone UI in its constructor as five stacked sections in a fixed order:
    /// family image, pregnancy, children, partner, invite. It keeps no fields, so every element is
    /// reached only through the visual tree and its bindings.
    /// </summary>
    private class CompactMode : JAppearingView
    {
        /// <summary>
        /// The base receives the owning page, the carrier and the Compact1_Phone type that ties
        /// this view to the matching flag in the page's mode set.
        /// </summary>
        public CompactMode(JAppearingView view, AppearingCarrier carrier) : base(view, carrier, JAppearingModeScreenTypes.Compact1_Phone)
        {
            // The outer scroll view lets the stacked sections exceed the screen height; its bar is
            // hidden, but scrolling still works.
            var scroll = new ScrollView()
            {
                Padding = StylesHelper.OuterMargins,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            };
            // The tree is built top-down: each container is attached to its parent before its own
            // children are added.
            Content = scroll;

            // The gap between sections reuses the bottom value of OuterMargins, so it matches the
            // page's outer bottom margin.
            var mainLayout = new StackLayout()
            {
                Spacing = StylesHelper.OuterMargins.Bottom
            };
            scroll.Content = mainLayout;

            #region Family Image

            var familyImageStack = new VerticalStackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = StylesHelper.Margins1,
            };
            mainLayout.Add(familyImageStack);
            // nameof keeps the debug tag equal to the local variable's name even after a rename;
            // nearly every element below is tagged the same way.
            familyImageStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(familyImageStack));

            var familyTitle = new TitleLabel() { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
            familyImageStack.Add(familyTitle);
            familyTitle.SetValue(MetaExtensions.JDebugNameProperty, nameof(familyTitle));
            familyTitle.SetBinding(Label.TextProperty, nameof(MyFamilyViewModel.FamilyName), BindingMode.OneWay);

            var familyImage = new JProfileImageView()
            {
                WidthRequest = familyImageSize,
                HeightRequest = familyImageSize,
                InitialsTextSize = familyImageInitialsTextSize,
            };
            familyImageStack.Add(familyImage);
            familyImage.SetValue(MetaExtensions.JDebugNameProperty, nameof(familyImage));
            // Binding BindingContext to "." makes the image's context the same object as its
            // parent's. The following two bindings therefore read FamilyImageSource and
            // IsFamilyImageAvailable from the view model.
            familyImage.SetBinding(BindableObject.BindingContextProperty, ".", BindingMode.OneWay);
            familyImage.SetBinding(JProfileImageView.ProfileImageSourceProperty, nameof(MyFamilyViewModel.FamilyImageSource), BindingMode.OneWay);
            familyImage.SetBinding(JProfileImageView.PossiblyHasProfileImageProperty, nameof(MyFamilyViewModel.IsFamilyImageAvailable), BindingMode.OneWay);

            // The localization key is the normalized full name of this view's runtime type,
            // CompactMode here, plus ".Edit". The text is read once at construction, so later
            // language changes appear only when the view is rebuilt.
            var editFamilyTitle = (new GrayLabel() { Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.Edit"] });
            familyImageStack.Add(editFamilyTitle);
            editFamilyTitle.SetValue(MetaExtensions.JDebugNameProperty, nameof(editFamilyTitle));

            // A gesture recognizer makes the plain label tappable, since a label has no command of
            // its own.
            var editFamilyTap = new TapGestureRecognizer();
            editFamilyTitle.GestureRecognizers.Add(editFamilyTap);
            // The parameter path "." hands the view model itself to TakePhotoCommand when the
            // label is tapped.
            editFamilyTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".", BindingMode.OneWay);
            editFamilyTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MyFamilyViewModel.TakePhotoCommand), BindingMode.OneWay);

            #endregion

            #region Pregnancy

            var pregnancyStack = new VerticalStackLayout()
            {
                Spacing = StylesHelper.Margins2
            };
            mainLayout.Add(pregnancyStack);
            pregnancyStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(pregnancyStack));

            var pregnancyTitle = new TitleLabel() { Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.Pregnancy"] };
            pregnancyStack.Add(pregnancyTitle);
            pregnancyTitle.SetValue(MetaExtensions.JDebugNameProperty, nameof(pregnancyTitle));

            // The frame shows only while PregnancyExist is true. The add button below binds the
            // same property through an inverter, so once the binding resolves, either the entry or
            // the add button shows, never both.
            var pregnancyFrame = new GrayFrame(padding: StylesHelper.Paddings1);
            pregnancyStack.Add(pregnancyFrame);
            pregnancyFrame.SetValue(MetaExtensions.JDebugNameProperty, nameof(pregnancyFrame));
            pregnancyFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(MyFamilyViewModel.PregnancyExist), BindingMode.OneWay);

            // Tapping anywhere in the frame runs EditPregnancyCommand with no parameter.
            var pregnancyTap = new TapGestureRecognizer();
            pregnancyFrame.GestureRecognizers.Add(pregnancyTap);
            pregnancyTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MyFamilyViewModel.EditPregnancyCommand), BindingMode.OneWay);

            var pregnancyFrameStack = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = StylesHelper.Margins2 };
            pregnancyFrame.Content = pregnancyFrameStack;
            pregnancyFrameStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(pregnancyFrameStack));

            // triplePartRowImageSize is 3 × 40 = 120 units, and its initials size is 96.
            var pregnancyImage = new JProfileImageView()
            {
                WidthRequest = triplePartRowImageSize,
                HeightRequest = triplePartRowImageSize,
                InitialsTextSize = triplePartRowImageInitialsTextSize,
            };
            pregnancyFrameStack.Add(pregnancyImage);
            pregnancyImage.SetValue(MetaExtensions.JDebugNameProperty, nameof(pregnancyImage));
            // The dotted path reads Pregnancy, then its ProfileImageUrl. The member name comes
            // from nameof over Children, so the pregnancy object must expose a property with that
            // name. If Pregnancy is null, the image property gets its default value.
            pregnancyImage.SetBinding(JProfileImageView.PersistentImageUrlProperty, $"{nameof(MyFamilyViewModel.Pregnancy)}.{nameof(Children.ProfileImageUrl)}", BindingMode.OneWay);

            // Vertical margins reuse Margins1.Top on both top and bottom, with zero horizontal
            // margin, so the text column centres beside the image.
            var pregnancyEditFrameStack = new VerticalStackLayout()
            {
                Margin = new Thickness(0, StylesHelper.Margins1.Top, 0, StylesHelper.Margins1.Top),
                Spacing = StylesHelper.Margins1.VerticalSpacing,
                VerticalOptions = LayoutOptions.Center,
            };
            pregnancyFrameStack.Add(pregnancyEditFrameStack);
            pregnancyEditFrameStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(pregnancyEditFrameStack));

            var pregnancyCaption = new SubTitleLabel() { FontSize = StylesHelper.FontSizeContent };
            pregnancyEditFrameStack.Add(pregnancyCaption);
            pregnancyCaption.SetValue(MetaExtensions.JDebugNameProperty, nameof(pregnancyCaption));
            // Same dotted-path pattern as the image: it shows the pregnancy's ChildName and
            // follows changes only if Pregnancy raises property notifications.
            pregnancyCaption.SetBinding(Label.TextProperty, $"{nameof(MyFamilyViewModel.Pregnancy)}.{nameof(Children.ChildName)}", BindingMode.OneWay);

            var pregnancyBirthDate = new GrayLabel() { FontSize = StylesHelper.FontSizeContent };
            pregnancyEditFrameStack.Add(pregnancyBirthDate);
            pregnancyBirthDate.SetValue(MetaExtensions.JDebugNameProperty, nameof(pregnancyBirthDate));
            pregnancyBirthDate.SetBinding(Label.TextProperty, $"{nameof(MyFamilyViewModel.Pregnancy)}.{nameof(Children.BirthDateCaption)}", BindingMode.OneWay);

            var pregnancyAdd = new SecondaryButton()
            {
                Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.AddPregnancy"],
                HorizontalOptions = LayoutOptions.Center,
            };
            pregnancyStack.Add(pregnancyAdd);
            pregnancyAdd.SetValue(MetaExtensions.JDebugNameProperty, nameof(pregnancyAdd));
            // InvertedBoolConverter shows the add button only while PregnancyExist is false.
            pregnancyAdd.SetBinding(VisualElement.IsVisibleProperty, nameof(MyFamilyViewModel.PregnancyExist), BindingMode.OneWay, new InvertedBoolConverter());
            pregnancyAdd.SetBinding(Button.CommandProperty, nameof(MyFamilyViewModel.AddPregnancyCommand), BindingMode.OneWay);

            #endregion

            #region Children

            var childrenStack = new VerticalStackLayout()
            {
                Spacing = StylesHelper.Margins2,
                HorizontalOptions = LayoutOptions.Fill,
            };
            mainLayout.Add(childrenStack);
            childrenStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(childrenStack));

            var childrenTitle = new TitleLabel() { Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.Children"] };
            childrenStack.Add(childrenTitle);
            childrenTitle.SetValue(MetaExtensions.JDebugNameProperty, nameof(childrenTitle));

            // ItemsSource starts as null and is replaced by the binding added after the view is
            // attached.
            var childrenView = new CollectionView()
            {
                ItemsSource = null,
                ItemTemplate = new DataTemplate(() =>
                {
                    // Fixed card size in device-independent units: width 150 is set on the frame
                    // after construction, and height 200 is passed to the frame constructor.
                    var widthRequest = 150;
                    var heightRequest = 200;

                    // Column 0 is auto-sized for the image and column 1 takes the remaining width
                    // for text. Three auto rows hold the name, the date caption and an empty third
                    // row. Row spacing reuses the horizontal spacing value.
                    var gridView = new Grid()
                    {
                        Padding = StylesHelper.InnerMargins,
                        ColumnSpacing = StylesHelper.InnerMargins.HorizontalSpacing,
                        RowSpacing = StylesHelper.InnerMargins.HorizontalSpacing,
                        ColumnDefinitions =
                        {
                            new ColumnDefinition(new GridLength(1, GridUnitType.Auto)),
                            new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                        },
                        RowDefinitions =
                        {
                            new RowDefinition(new GridLength(1, GridUnitType.Auto)),
                            new RowDefinition(new GridLength(1, GridUnitType.Auto)),
                            new RowDefinition(new GridLength(1, GridUnitType.Auto)),
                        },
                        VerticalOptions = LayoutOptions.Fill,
                    };

                    // quadPartRowImageSize is 4 × 60 = 240 units, and its initials size is 192.
                    var profileImage = new JProfileImageView()
                    {
                        WidthRequest = quadPartRowImageSize,
                        HeightRequest = quadPartRowImageSize,
                        InitialsTextSize = quadPartRowImageInitialsTextSize,
                    };
                    gridView.Add(profileImage, 0, 0);
                    // Spanning all three rows keeps the image in column 0 while the labels stack
                    // in column 1.
                    gridView.SetRowSpan(profileImage, 3);
                    // Inside the template, bindings resolve against each item of the bound
                    // Children collection, not against the view model.
                    profileImage.SetBinding(JProfileImageView.PersistentImageUrlProperty, nameof(Children.ProfileImageUrl), BindingMode.OneWay);
                    // "Id" is a plain string rather than nameof, so the compiler cannot catch a
                    // rename of that member.
                    profileImage.SetBinding(JProfileImageView.IdProperty, "Id", BindingMode.OneWay);
                    profileImage.SetBinding(JProfileImageView.NameProperty, nameof(Children.ChildName), BindingMode.OneWay);
                    profileImage.SetBinding(JProfileImageView.BirthDateCaptionProperty, nameof(Children.BirthDateCaption), BindingMode.OneWay);

                    var title = new BlackLabel() { FontAttributes = FontAttributes.Bold, FontSize = StylesHelper.FontSizeContent };
                    gridView.Add(title, 1, 0);
                    title.SetBinding(Label.TextProperty, nameof(Children.ChildName), BindingMode.OneWay);

                    var caption = new BlackLabel() { FontSize = StylesHelper.FontSizeContent };
                    gridView.Add(caption, 1, 1);
                    caption.SetBinding(Label.TextProperty, nameof(Children.BirthDateCaption), BindingMode.OneWay);

                    // Zero margin and padding let the grid's own InnerMargins padding control the
                    // inner spacing; the frame's height comes from heightRequest.
                    var grayFrame = new GrayFrame(
                        height: heightRequest,
                        margin: 0,
                        padding: 0,
                        useTappedAnimation: true
                    );
                    grayFrame.Content = gridView;
                    grayFrame.WidthRequest = widthRequest;
                    grayFrame.SetValue(MetaExtensions.JDebugNameProperty, nameof(grayFrame));

                    return grayFrame;
                })
            };
            childrenStack.Add(childrenView);
            childrenView.SetValue(MetaExtensions.JDebugNameProperty, nameof(childrenView));
            // The list shows only while ChildrenExist is true; the empty placeholder below uses
            // the inverted value of the same property.
            childrenView.SetBinding(VisualElement.IsVisibleProperty, nameof(MyFamilyViewModel.ChildrenExist), BindingMode.OneWay);
            // This binding replaces the null ItemsSource, so the list follows whatever collection
            // the view model exposes as Children.
            childrenView.SetBinding(ItemsView.ItemsSourceProperty, nameof(MyFamilyViewModel.Children), BindingMode.OneWay);

            var childrenEmptyFrame = new GrayFrame(padding: StylesHelper.Paddings1);
            childrenStack.Add(childrenEmptyFrame);
            childrenEmptyFrame.SetValue(MetaExtensions.JDebugNameProperty, nameof(childrenEmptyFrame));
            childrenEmptyFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(MyFamilyViewModel.ChildrenExist), BindingMode.OneWay, new InvertedBoolConverter());

            // Tapping the empty placeholder runs AddChildCommand, the same command as the button
            // below, so adding a child can start from either element.
            var childrenEmptyTap = new TapGestureRecognizer();
            childrenEmptyFrame.GestureRecognizers.Add(childrenEmptyTap);
            childrenEmptyTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MyFamilyViewModel.AddChildCommand), BindingMode.OneWay);

            var childrenEmptyFrameLabel = new BlackLabel() { HorizontalOptions = LayoutOptions.Center };
            childrenEmptyFrame.Content = childrenEmptyFrameLabel;
            childrenEmptyFrameLabel.SetValue(MetaExtensions.JDebugNameProperty, nameof(childrenEmptyFrameLabel));

            // The button's ControlTemplate is looked up in static resources by the
            // FinishButtonStyle key. It has no visibility binding, so it shows whether or not
            // children exist.
            var childrenContinueButton = new PrimaryButton()
            {
                Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.AddChildren"],
                HorizontalOptions = LayoutOptions.Center,
                ControlTemplate = JResourceHelper.GetStaticResource<ControlTemplate>(ControlCommons.Navigation.FinishButtonStyle),
            };
            childrenStack.Add(childrenContinueButton);
            childrenContinueButton.SetValue(MetaExtensions.JDebugNameProperty, nameof(childrenContinueButton));
            childrenContinueButton.SetBinding(Button.CommandProperty, nameof(MyFamilyViewModel.AddChildCommand), BindingMode.OneWay);

            #endregion

            #region Partner

            var partnerStack = new VerticalStackLayout()
            {
                Spacing = StylesHelper.Margins2
            };
            mainLayout.Add(partnerStack);
            partnerStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerStack));

            var partnerTitle = new TitleLabel()
            {
                Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.Partner"],
            };
            partnerStack.Add(partnerTitle);
            partnerTitle.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerTitle));

            var partnerFrame = new GrayFrame(padding: StylesHelper.Paddings1);
            partnerStack.Add(partnerFrame);
            partnerFrame.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerFrame));
            // The partner frame and the invite button use two separate view model properties
            // rather than one inverted value, so the view model decides on its own whether each of
            // them shows.
            partnerFrame.SetBinding(VisualElement.IsVisibleProperty, nameof(MyFamilyViewModel.IsPartnerDetailsAvailable), BindingMode.OneWay);

            var partnerFrameVerticalStack = new VerticalStackLayout();
            partnerFrame.Content = partnerFrameVerticalStack;
            partnerFrameVerticalStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerFrameVerticalStack));

            var partnerFrameStack = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = StylesHelper.Margins2 };
            partnerFrameVerticalStack.Add(partnerFrameStack);
            partnerFrameStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerFrameStack));

            // The tap recognizer sits on the inner horizontal row, not on the frame, so only the
            // image and text row run PartnerMenuCommand.
            var partnerTap = new TapGestureRecognizer();
            partnerFrameStack.GestureRecognizers.Add(partnerTap);
            partnerTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MyFamilyViewModel.PartnerMenuCommand), BindingMode.OneWay);

            var partnerImage = new JProfileImageView()
            {
                WidthRequest = doublePartRowImageSize,
                HeightRequest = doublePartRowImageSize,
                InitialsTextSize = doublePartRowImageInitialsTextSize
            };
            partnerFrameStack.Add(partnerImage);
            partnerImage.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerImage));
            // PartnerImageSource is bound to the image's persistent URL property, not to its
            // ProfileImageSource property.
            partnerImage.SetBinding(JProfileImageView.PersistentImageUrlProperty, nameof(MyFamilyViewModel.PartnerImageSource), BindingMode.OneWay);

            var partnerEditFrameStack = new VerticalStackLayout()
            {
                Margin = new Thickness(0, StylesHelper.Margins1.Top, 0, StylesHelper.Margins1.Top),
                Spacing = StylesHelper.Margins1.VerticalSpacing,
                VerticalOptions = LayoutOptions.Center,
            };
            partnerFrameStack.Add(partnerEditFrameStack);
            partnerEditFrameStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerEditFrameStack));

            var partnerLine1 = new SubTitleLabel() { FontSize = StylesHelper.FontSizeContent };
            partnerEditFrameStack.Add(partnerLine1);
            partnerLine1.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerLine1));
            // Both partner text lines come straight from view model strings (PartnerLine1 and
            // PartnerLine2), so any formatting happens there.
            partnerLine1.SetBinding(Label.TextProperty, nameof(MyFamilyViewModel.PartnerLine1), BindingMode.OneWay);

            var partnerLine2 = new GrayLabel() { FontSize = StylesHelper.FontSizeContent };
            partnerEditFrameStack.Add(partnerLine2);
            partnerLine2.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerLine2));
            partnerLine2.SetBinding(Label.TextProperty, nameof(MyFamilyViewModel.PartnerLine2), BindingMode.OneWay);

            var partnerSuccessLabel = new GrayLabel() { Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.Invited"], FontSize = StylesHelper.FontSizeContent };
            partnerEditFrameStack.Add(partnerSuccessLabel);
            partnerSuccessLabel.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerSuccessLabel));

            var partnerInviteButton = new PrimaryButton()
            {
                Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.Invite"],
                HorizontalOptions = LayoutOptions.Center,
            };
            partnerStack.Add(partnerInviteButton);
            partnerInviteButton.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerInviteButton));
            // The invite button shows while AddPartnerDetailsAvailable is true and runs
            // InvitePartnerCommand.
            partnerInviteButton.SetBinding(VisualElement.IsVisibleProperty, nameof(MyFamilyViewModel.AddPartnerDetailsAvailable), BindingMode.OneWay);
            partnerInviteButton.SetBinding(Button.CommandProperty, nameof(MyFamilyViewModel.InvitePartnerCommand), BindingMode.OneWay);

            var partnerAddCoUserButton = new SecondaryButton()
            {
                Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.AddCoUser"],
                HorizontalOptions = LayoutOptions.Center,
            };
            partnerStack.Add(partnerAddCoUserButton);
            partnerAddCoUserButton.SetValue(MetaExtensions.JDebugNameProperty, nameof(partnerAddCoUserButton));

            #endregion

            #region Invite

            var inviteStack = new VerticalStackLayout()
            {
                Spacing = StylesHelper.Margins2
            };
            mainLayout.Add(inviteStack);
            inviteStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(inviteStack));
            // One binding on the section container hides or shows the whole invite block, frame
            // and both buttons together, according to HasInvite.
            inviteStack.SetBinding(VisualElement.IsVisibleProperty, nameof(MyFamilyViewModel.HasInvite), BindingMode.OneWay);

            var keyFrame = new GrayFrame(padding: StylesHelper.Paddings1);
            inviteStack.Add(keyFrame);
            keyFrame.SetValue(MetaExtensions.JDebugNameProperty, nameof(keyFrame));

            var keyFrameVerticalStack = new VerticalStackLayout() { Spacing = StylesHelper.Margins2 };
            keyFrame.Content = keyFrameVerticalStack;
            keyFrameVerticalStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(keyFrameVerticalStack));

            var keyFrameStack = new StackLayout() { Orientation = StackOrientation.Horizontal };
            keyFrameVerticalStack.Add(keyFrameStack);
            keyFrameStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(keyFrameStack));

            // Unlike the other profile images, this one uses a fixed icon from static resources,
            // set once, with no binding.
            var inviteImage = new JProfileImageView()
            {
                WidthRequest = doublePartRowImageSize,
                HeightRequest = doublePartRowImageSize,
                InitialsTextSize = doublePartRowImageInitialsTextSize,
                ProfileImageSource = JResourceHelper.GetStaticResource<ImageSource>(ControlCommons.InviteKeyIcon),
            };
            keyFrameStack.Add(inviteImage);
            inviteImage.SetValue(MetaExtensions.JDebugNameProperty, nameof(inviteImage));

            var keyFrameTextStack = new VerticalStackLayout()
            {
                Margin = new Thickness(0, StylesHelper.Margins1.Top, 0, StylesHelper.Margins1.Top),
                Spacing = StylesHelper.Margins1.VerticalSpacing,
                VerticalOptions = LayoutOptions.Center,
            };
            keyFrameStack.Add(keyFrameTextStack);
            keyFrameTextStack.SetValue(MetaExtensions.JDebugNameProperty, nameof(keyFrameTextStack));

            // The texts in the invite section are fixed localized strings with keys built the same
            // way as above; only the section's visibility and its two commands are bound.
            var inviteLabel1 = new SubTitleLabel() { Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.WaitingForPartner"], FontSize = StylesHelper.FontSizeContent, VerticalOptions = LayoutOptions.Center };
            keyFrameTextStack.Add(inviteLabel1);
            inviteLabel1.SetValue(MetaExtensions.JDebugNameProperty, nameof(inviteLabel1));

            var inviteLabel2 = new GrayLabel() { Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.TapHereToShare"], FontSize = StylesHelper.FontSizeContent, VerticalOptions = LayoutOptions.Center };
            keyFrameTextStack.Add(inviteLabel2);
            inviteLabel2.SetValue(MetaExtensions.JDebugNameProperty, nameof(inviteLabel2));

            var inviteButtonLabel = new GrayLabel() { Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.Invite"], FontSize = StylesHelper.FontSizeContent };
            keyFrameVerticalStack.Add(inviteButtonLabel);
            inviteButtonLabel.SetValue(MetaExtensions.JDebugNameProperty, nameof(inviteButtonLabel));

            var inviteAcceptButton = new PrimaryButton()
            {
                Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.AcceptInvite"],
                HorizontalOptions = LayoutOptions.Center,
            };
            inviteStack.Add(inviteAcceptButton);
            inviteAcceptButton.SetValue(MetaExtensions.JDebugNameProperty, nameof(inviteAcceptButton));
            // Accept and decline call separate view model commands with no parameter.
            inviteAcceptButton.SetBinding(Button.CommandProperty, nameof(MyFamilyViewModel.AcceptInviteCommand), BindingMode.OneWay);

            var inviteDenyButton = new SecondaryButton()
            {
                Text = LocalizationManager.Instance.Localization[$"{GetType().GetNormalizedFullName()}.DeclineInvite"],
                HorizontalOptions = LayoutOptions.Center,
            };
            inviteStack.Add(inviteDenyButton);
            inviteDenyButton.SetValue(MetaExtensions.JDebugNameProperty, nameof(inviteDenyButton));
            inviteDenyButton.SetBinding(Button.CommandProperty, nameof(MyFamilyViewModel.DenyInviteCommand), BindingMode.OneWay);

            #endregion
        }
    }

    /// <summary>
    /// The primary constructor only forwards to the base with the Expanded2_Tablet_Unfolded type.
    /// Its empty body adds no content, so the expanded mode shows nothing of its own.
    /// </summary>
    private class ExpandedMode(JAppearingView view, AppearingCarrier carrier) : JAppearingView(view, carrier, JAppearingModeScreenTypes.Expanded2_Tablet_Unfolded)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Sizes are in device-independent units: family 2 × 60 = 120, double-part row 2 × 50 = 100,
    /// triple-part row 3 × 40 = 120, quad-part row 4 × 60 = 240.
    /// </summary>
    private const int familyImageSize = 2 * 60;
    private const int doublePartRowImageSize = 2 * 50;
    private const int triplePartRowImageSize = 3 * 40;
    private const int quadPartRowImageSize = 4 * 60;
    /// <summary>
    /// The initials size is 80% of the image size, truncated to int at compile time: 120 → 96, 100
    /// → 80, 120 → 96, 240 → 192.
    /// </summary>
    private const int familyImageInitialsTextSize = (int)(familyImageSize * .8);
    private const int doublePartRowImageInitialsTextSize = (int)(doublePartRowImageSize * .8);
    private const int triplePartRowImageInitialsTextSize = (int)(triplePartRowImageSize * .8);
    private const int quadPartRowImageInitialsTextSize = (int)(quadPartRowImageSize * .8);

    #endregion
}
