/*
 * Builds the friend profile page entirely in C# with CommunityToolkit.Maui.Markup instead of XAML.
 * It is one outer grid whose rows hold a small family badge, a profile picture, the name block, a
 * friend action button, a list of posts and a status label. Nearly every control takes its data
 * through binding paths into the page's view model, so the page shows no data until a
 * MyFriendsProfileViewModel is its BindingContext. The tree is built from the inside out through
 * nested blocks, and the finished grid becomes the page content only at the very end of the
 * constructor. The lower sections are tied to MyFriendsInfo.IsFriend, and two templated images
 * read the page's view model instead of their list item.
 */
namespace GarriTix.Views.MyFriends;

using CommunityToolkit.Maui.Markup;
using Microsoft.Maui.Controls.Shapes;
using EvriLia.Maui.Views;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

public partial class MyFriendsProfileView : BaseContentPage
{
    /// <summary>
    /// Builds and wires every control in one pass and loads no data. Each binding path resolves
    /// against the BindingContext the page receives, and the binding is reapplied whenever that
    /// context changes.
    /// </summary>
    public MyFriendsProfileView()
    {
        // The extension method is provided by the CommunityToolkit.Maui.Markup Nuget package: https://github.com/CommunityToolkit/Maui.Markup
        this.Bind(ShowNavbarBackButtonProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.ShowNavbarBackButton));

        // The outer grid has seven rows indexed by the Row enum, sized Auto, 120, Auto, Auto, 1,
        // 154 and 90. Each enum value's integer is its row index, so the tuples must follow the
        // enum's declaration order. Controls added without a .Row call land in row 0, which is
        // Icon.
        Grid grid = new Grid
        {

            RowDefinitions = Rows.Define(
                (Row.Icon, Auto),
                (Row.ImagesContainer, 120),
                (Row.Name, Auto),
                (Row.Button, Auto),
                (Row.Hr, 1),
                (Row.List, 154),
                (Row.EmptySearch, 90))
        };
        {
            // Profile picture for the ImagesContainer row. AspectFit keeps the whole picture
            // visible, and the 100 height cap sits inside the 120-unit row.
            Image imageControl = new Image
            {
                Aspect = Aspect.AspectFit,
                MinimumWidthRequest = 100,
                MaximumHeightRequest = 100,
                VerticalOptions = LayoutOptions.Fill,
            };
            // The path "MyFriendsInfo.ProfileImageUrl" is assembled from nameof pieces, so
            // renaming either property breaks the build instead of silently breaking the binding
            // at run time.
            imageControl.Bind(Image.SourceProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.MyFriendsInfo) + "." + nameof(GarriTix.Services.ApiService.Models.MyFriends.ProfileImageUrl));

            // Badge strip for the top row, with a 34-unit column for the circle and a star column
            // for the text. Its single 34-high row gives the outer Auto row its height.
            Grid grid1 = new Grid
            {
                ColumnSpacing = 4,

                RowDefinitions = Rows.Define(
                        (Row.Icon, 34)),
                ColumnDefinitions = Columns.Define(
                            (Column.Icon, 34),
                            (Column.TextAlignCenter, Star))

            };
            // The row is set explicitly, so this image's position does not depend on the order of
            // Add calls into the outer grid.
            grid.Add(imageControl.Row(Row.ImagesContainer));
            {
                // The family image fills its 34 by 34 square with AspectFill, cropping any
                // overflow. The surrounding frame then turns that square into a circle.
                Image imageControl1 = new Image
                {
                    WidthRequest = 34,
                    HeightRequest = 34,
                    Aspect = Aspect.AspectFill
                };
                imageControl1.Bind(Image.SourceProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.MyFriendsInfo) + "." + nameof(GarriTix.Services.ApiService.Models.MyFriends.FamilyImageUrl));

                // CornerRadius 17 is half of the 34 width and height, so with IsClippedToBounds
                // the frame clips its content to a circle. Zero padding keeps the image flush
                // against that edge.
                Frame frame = new Frame
                {
                    HasShadow = false,
                    BorderColor = Colors.Transparent,
                    WidthRequest = 34,
                    HeightRequest = 34,
                    Padding = 0,
                    IsClippedToBounds = true,
                    CornerRadius = 17,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Content = imageControl1
                };
                // No column is given, so the circle sits in column 0, the 34-unit Icon column.
                grid1.Add(frame);
                {
                    // Intro text for the badge strip. The -6 top margin raises the text by 6
                    // units. Both resource casts throw if the key is missing from the application
                    // resources or holds another type.
                    Label label = new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextTransform = TextTransform.Uppercase,
                        TextColor = (Color) Application.Current.Resources["AppCreamWhite"],
                        FontSize = (double) Application.Current.Resources["FontSize12"],
                        Margin = new Thickness(0, -6, 0, 0)
                    };
                    // Visibility comes from ShowIntroLabel and the text from TitleEmptyResult.
                    // Both are bound directly on the view model, not through MyFriendsInfo.
                    label.Bind(IsVisibleProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.ShowIntroLabel));
                    label.Bind(Label.TextProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.TitleEmptyResult));

                    // Column.TextAlignCenter is index 1, the star column that takes whatever width
                    // is left after the 34-unit circle.
                    grid1.Add(label.Column(Column.TextAlignCenter));
                    // Added without a row, so the badge strip occupies row 0, which is Row.Icon.
                    grid.Add(grid1);
                    {
                        // Created here but filled only later with the two pill frames, then handed
                        // to frame1. AbsoluteLayout children without layout bounds all start at
                        // its top-left corner, so the two pills stack on top of each other.
                        AbsoluteLayout absoluteLayout = new AbsoluteLayout();
                        // Two Auto rows stack the full name above the Upinpedigree line.
                        Grid grid2 = new Grid
                        {

                            RowDefinitions = Rows.Define(
                                    Auto,
                                    Auto)
                        };
                        {
                            // Bold 28-point name. TailTruncation keeps a long name on one line
                            // ending in an ellipsis, and the 12-unit side margins keep it away
                            // from the edges.
                            Label label1 = new Label
                            {
                                Margin = new Thickness(12, 0),
                                LineBreakMode = LineBreakMode.TailTruncation,
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                TextColor = (Color) AppConstants.AppColors.PrimaryText,
                                FontSize = 28,
                                FontAttributes = FontAttributes.Bold
                            };
                            label1.Bind(Label.TextProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.MyFriendsInfo) + "." + nameof(GarriTix.Services.ApiService.Models.MyFriends.FullName));

                            // No row is given, so the name takes row 0 of grid2.
                            grid2.Add(label1);
                            {
                                // Secondary line below the name, pinned to the bottom of its row
                                // with VerticalOptions End.
                                Label label2 = new Label
                                {
                                    HorizontalOptions = LayoutOptions.Center,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    TextColor = new Color(0, 0, 0, 0x52),
                                    FontSize = 11,
                                    VerticalOptions = LayoutOptions.End
                                };
                                label2.Bind(Label.TextProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.MyFriendsInfo) + "." + nameof(GarriTix.Services.ApiService.Models.MyFriends.Upinpedigree));

                                // Row 1 is the second Auto row, directly below the name.
                                grid2.Add(label2.Row(1));
                                // The name block goes in the Name row, index 2, which is Auto, so
                                // its height follows the name and pedigree text.
                                grid.Add(grid2.Row(Row.Name));
                                {
                                    // Outer frame for the action button area. Its content is the
                                    // absoluteLayout created above, which receives its pills only
                                    // after this point.
                                    Frame frame1 = new Frame
                                    {
                                        Content = absoluteLayout
                                    };
                                    // Bound to MyFriendsInfo.IsFriend, so this frame and
                                    // everything inside it, including the button, is hidden while
                                    // IsFriend is false.
                                    frame1.Bind(IsVisibleProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.MyFriendsInfo) + "." + nameof(GarriTix.Services.ApiService.Models.MyFriends.IsFriend));

                                    // Row.Button is an Auto row, so its height follows this frame
                                    // and the pills inside it.
                                    grid.Add(frame1.Row(Row.Button));
                                    {
                                        // The button's 34 height matches frame2, which rounds it
                                        // into a pill.
                                        Button button = new Button
                                        {
                                            HeightRequest = 34,
                                            FontAttributes = FontAttributes.Bold,
                                            FontSize = 11
                                        };
                                        // Tapping runs the view model's ButtonActionCommand. The
                                        // label text is read from MyFriendsInfo.FriendText.
                                        button.Bind(Button.CommandProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.ButtonActionCommand));
                                        button.Bind(Button.TextProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.MyFriendsInfo) + "." + nameof(GarriTix.Services.ApiService.Models.MyFriends.FriendText));

                                        // The background colour is chosen in code, not by binding,
                                        // and only when the BindingContext changes. A later change
                                        // to MyFriendsInfo or IsFriend on the same view model does
                                        // not run this handler again.
                                        button.BindingContextChanged += (sender, e) => {
                                            // The handler also fires when the context is cleared
                                            // or set to another type. The pattern check then skips
                                            // the colour change, and the previous colour stays.
                                            if (button.BindingContext is GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel viewModel)
                                            {
                                                // The ?? operator binds tighter than ?:, so this
                                                // reads (IsFriend ?? false) ? "ColorRed" :
                                                // "ColorBlickBlue". For example, IsFriend true gives
                                                // "ColorRed", while false or a null MyFriendsInfo
                                                // gives "ColorBlickBlue". SetDynamicResource keeps
                                                // following the key, so a changed resource value
                                                // also updates the button.
                                                button.SetDynamicResource(Button.BackgroundColorProperty, viewModel.MyFriendsInfo?.IsFriend ?? false ? "ColorRed" : "ColorBlickBlue");
                                            }
                                        };
                                        // The text colour follows the AppCreamWhite resource key,
                                        // so it picks up later changes to that resource.
                                        button.SetDynamicResource(Button.TextColorProperty, "AppCreamWhite");

                                        // Clips the button into a 120 by 34 pill, since radius 17
                                        // is half the height. The 14-unit top and bottom margins
                                        // space it from the name above and the list below.
                                        Frame frame2 = new Frame
                                        {
                                            HasShadow = false,
                                            Padding = 0,
                                            Margin = new Thickness(0, 14),
                                            CornerRadius = 17,
                                            HeightRequest = 34,
                                            WidthRequest = 120,
                                            IsClippedToBounds = true,
                                            BorderColor = Colors.Transparent,
                                            Content = button
                                        };
                                        // First child of the absolute layout. The frame inserted
                                        // below at index 0 moves ahead of it in the child order.
                                        absoluteLayout.Add(frame2);
                                        {
                                            // This frame uses the same IsFriend colour rule and
                                            // the same 120 by 34 rounded shape as the button
                                            // frame. Because it is inserted before frame2 in the
                                            // absolute layout, it is drawn below it.
                                            Frame frame3 = new Frame
                                            {
                                                HasShadow = false,
                                                Margin = new Thickness(-2),
                                                BorderColor = Colors.Transparent
                                            };
                                            // Applies the same colour rule as the button's handler
                                            // to this frame's background. It has the same timing,
                                            // running only when the BindingContext changes.
                                            frame3.BindingContextChanged += (sender, e) => {
                                                if (frame3.BindingContext is GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel viewModel)
                                                {
                                                    frame3.SetDynamicResource(Frame.BackgroundColorProperty, viewModel.MyFriendsInfo?.IsFriend ?? false ? "ColorRed" : "ColorBlickBlue");
                                                }
                                            };
                                            // Bound to IsFriend as well, matching the visibility
                                            // of frame1, which contains it.
                                            frame3.Bind(IsVisibleProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.MyFriendsInfo) + "." + nameof(GarriTix.Services.ApiService.Models.MyFriends.IsFriend));

                                            // Read once from application resources at
                                            // construction, so unlike the dynamic colours it does
                                            // not follow later resource changes. The cast throws
                                            // if the key is missing or does not hold a Thickness.
                                            frame3.Padding = (Thickness) Application.Current.Resources["DefaultFrameThickness"];
                                            frame3.HeightRequest = 34;
                                            frame3.WidthRequest = 120;
                                            frame3.CornerRadius = 17;
                                            frame3.IsClippedToBounds = true;

                                            absoluteLayout.Insert(0, frame3);
                                            {
                                                // Post list for the List row. RecycleElement reuses
                                                // cell views as rows scroll, so each template must
                                                // take all of its state from bindings rather than
                                                // from per-item code.
                                                ListView listView = new ListView
                                                {

                                                    CachingStrategy = ListViewCachingStrategy.RecycleElement,
                                                    Margin = 0,
                                                    Footer = "",
                                                    BackgroundColor = Colors.Transparent,
                                                    SeparatorColor = Colors.Transparent,
                                                    HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                                                    VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                                                    ItemTemplate = new DataTemplate(() =>
                                                    {
                                                        // Card for one post. Inside the template the
                                                        // BindingContext is a list item, so the plain paths
                                                        // below name UserPost properties.
                                                        Frame frame4 = new Frame
                                                        {
                                                            VerticalOptions = LayoutOptions.Center,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            Padding = (Thickness) Application.Current.Resources["DefaultMarginMini"],
                                                            Margin = (Thickness) Application.Current.Resources["ControlFrameMargin"],
                                                            CornerRadius = 0,
                                                            HasShadow = true
                                                        };
                                                        // The card background follows the VeryLightGray
                                                        // resource key.
                                                        frame4.SetDynamicResource(Frame.BackgroundColorProperty, "VeryLightGray");

                                                        // Row 0 holds the media frame with the avatar
                                                        // overlaid at its top-left corner, and row 1 holds
                                                        // the post name. The single star column spans the
                                                        // card width.
                                                        Grid grid3 = new Grid
                                                        {
                                                            RowSpacing = 10,
                                                            RowDefinitions = Rows.Define(
                                                                    Auto,
                                                                    Auto),
                                                            ColumnDefinitions = Columns.Define(Star)
                                                        };
                                                        {
                                                            // Fixed 200 by 200 media area. The 10-unit bottom
                                                            // margin separates it from the name row.
                                                            Frame frame5 = new Frame
                                                            {
                                                                CornerRadius = 0,
                                                                Margin = new Thickness(0, 0, 0, 10),
                                                                HeightRequest = 200,
                                                                WidthRequest = 200,
                                                                HasShadow = false,
                                                                HorizontalOptions = LayoutOptions.Center,
                                                                VerticalOptions = LayoutOptions.Fill
                                                            };
                                                            // grid5 has no row or column definitions, so all its
                                                            // children share one cell and overlap: the picture
                                                            // underneath, the duration strip on top.
                                                            Grid grid5 = new Grid();
                                                            frame5.Content = grid5;
                                                            {
                                                                Image imageControl2 = new Image
                                                                {
                                                                    Aspect = Aspect.AspectFill
                                                                };
                                                                // The image is shown only when IsPhotoType is true.
                                                                // AspectFill crops the Content image to fill the
                                                                // square.
                                                                imageControl2.Bind(IsVisibleProperty, nameof(GarriTix.Services.ApiService.Models.UserPost.IsPhotoType));
                                                                imageControl2.Bind(Image.SourceProperty, nameof(GarriTix.Services.ApiService.Models.UserPost.Content));

                                                                grid5.Add(imageControl2);
                                                                {
                                                                    // A 20-unit strip pinned to the top of the media
                                                                    // area, with no stroke and square corners.
                                                                    Border border = new Border
                                                                    {
                                                                        HeightRequest = 20,
                                                                        StrokeThickness = 0,
                                                                        VerticalOptions = LayoutOptions.Start,
                                                                        StrokeShape = new RoundRectangle
                                                                        {
                                                                            CornerRadius = new CornerRadius(0, 0, 0, 0)
                                                                        }
                                                                    };
                                                                    // The strip appears only when IsVideoDataAvailable
                                                                    // is true, and it serves as a play-time badge.
                                                                    border.Bind(IsVisibleProperty, nameof(GarriTix.Services.ApiService.Models.UserPost.IsVideoDataAvailable));

                                                                    grid5.Add(border);
                                                                    {
                                                                        // White text aligned to the end, 6 units in from the
                                                                        // right edge and centred vertically in the 20-unit
                                                                        // strip.
                                                                        Label label3 = new Label
                                                                        {
                                                                            TextColor = Colors.White,
                                                                            FontSize = 12,
                                                                            HorizontalTextAlignment = TextAlignment.End,
                                                                            VerticalTextAlignment = TextAlignment.Center,
                                                                            Margin = new Thickness(0, 0, 6, 0)
                                                                        };
                                                                        label3.Bind(Label.TextProperty, nameof(GarriTix.Services.ApiService.Models.UserPost.TrackPlayTimeString));

                                                                        border.Content = label3;
                                                                    }
                                                                    // The media frame goes into row 0 of grid3 by
                                                                    // default.
                                                                    grid3.Add(frame5);
                                                                    {
                                                                        // 34-unit circular clip for the avatar. It is
                                                                        // anchored Start/Start so it overlays the top-left
                                                                        // corner of the media frame in the same row.
                                                                        Frame frame6 = new Frame
                                                                        {
                                                                            BackgroundColor = Colors.Transparent,
                                                                            Padding = 0,
                                                                            CornerRadius = 17,
                                                                            HeightRequest = 34,
                                                                            WidthRequest = 34,
                                                                            HasShadow = false,
                                                                            BorderColor = Colors.Transparent,
                                                                            HorizontalOptions = LayoutOptions.Start,
                                                                            VerticalOptions = LayoutOptions.Start,
                                                                            IsClippedToBounds = true
                                                                        };
                                                                        {
                                                                            // The frame's radius and clipping limit what shows
                                                                            // of this image to a 34-unit circle.
                                                                            Image imageControl3 = new Image
                                                                            {
                                                                                Aspect = Aspect.AspectFill,
                                                                                HeightRequest = 100,
                                                                                WidthRequest = 100,
                                                                                VerticalOptions = LayoutOptions.Start
                                                                            };
                                                                            // With source: this the binding runs against the
                                                                            // page, not the list item, so the path starts at
                                                                            // BindingContext to reach the page's view model. As
                                                                            // a result, every post shows the friend's
                                                                            // ProfileImageUrl and nothing from the UserPost.
                                                                            imageControl3.Bind(Image.SourceProperty, nameof(BindingContext) + "." + nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.MyFriendsInfo) + "." + nameof(GarriTix.Services.ApiService.Models.MyFriends.ProfileImageUrl), source: this);

                                                                            frame6.Content = imageControl3;
                                                                            // Added to grid3 after frame5 and in the same row,
                                                                            // so it is drawn above the media.
                                                                            grid3.Add(frame6);
                                                                            {
                                                                                // TextType Html makes the label render Name as HTML
                                                                                // rather than plain text, in bold red at 12 points.
                                                                                Label label4 = new Label
                                                                                {
                                                                                    LineBreakMode = LineBreakMode.TailTruncation,
                                                                                    Margin = new Thickness(6, 0),
                                                                                    TextType = TextType.Html,
                                                                                    HorizontalOptions = LayoutOptions.Center,
                                                                                    HorizontalTextAlignment = TextAlignment.Center,
                                                                                    TextColor = (Color) AppConstants.AppColors.RedDefaultColor,
                                                                                    FontSize = 12,
                                                                                    FontAttributes = FontAttributes.Bold,
                                                                                    MaximumWidthRequest = 400,
                                                                                    HeightRequest = 34
                                                                                };
                                                                                label4.Bind(Label.TextProperty, nameof(GarriTix.Services.ApiService.Models.UserPost.Name));

                                                                                // Row 1 places the name below the media frame.
                                                                                grid3.Add(label4.Row(1));
                                                                                // The card receives its content only after all of
                                                                                // grid3's children have been added.
                                                                                frame4.Content = grid3;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // ListView item templates must produce a Cell, so
                                                        // the card is wrapped in a ViewCell.
                                                        return new ViewCell { View = frame4 };

                                                    }),
                                                    Header = new StackLayout
                                                    {
                                                        Orientation = StackOrientation.Horizontal,
                                                        Spacing = 16,
                                                        Children =
                                                        {
                                                            new BoxView(),
                                                            new CollectionView
                                                            {
                                                                BackgroundColor = Colors.Transparent,
                                                                Footer = "",
                                                                ItemsLayout = new GridItemsLayout(1, ItemsLayoutOrientation.Horizontal),
                                                                ItemTemplate = new DataTemplate(() =>
                                                                {
                                                                    // Circle frame for each club entry, with radius 17
                                                                    // on a 34 square. IsClippedToBounds is false here,
                                                                    // so the image is not clipped to the circle.
                                                                    Frame frame7 = new Frame
                                                                    {
                                                                        BorderColor = Colors.Transparent,
                                                                        WidthRequest = 34,
                                                                        HasShadow = false,
                                                                        HeightRequest = 34,
                                                                        CornerRadius = 17,
                                                                        HorizontalOptions = LayoutOptions.Center,
                                                                        VerticalOptions = LayoutOptions.End,
                                                                        Padding = 0,
                                                                        IsClippedToBounds = false
                                                                    };

                                                                    Grid grid4 = new Grid
                                                                    {
                                                                        HeightRequest = 34,
                                                                        WidthRequest = 34,
                                                                        ColumnSpacing = 4
                                                                    };
                                                                    {
                                                                        // A 32-unit image centred in the 34-unit grid.
                                                                        // AspectFit keeps the whole image visible.
                                                                        Image imageControl4 = new Image
                                                                        {
                                                                            WidthRequest = 32,
                                                                            HeightRequest = 32,
                                                                            HorizontalOptions = LayoutOptions.Center,
                                                                            VerticalOptions = LayoutOptions.Center,
                                                                            Aspect = Aspect.AspectFit
                                                                        };
                                                                        // Like the post avatar, this binds through the page
                                                                        // with source: this, so every entry shows the
                                                                        // friend's FamilyImageUrl. The items in
                                                                        // UserClubCollection decide only how many entries
                                                                        // appear.
                                                                        imageControl4.Bind(Image.SourceProperty, nameof(BindingContext) + "." + nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.MyFriendsInfo) + "." + nameof(GarriTix.Services.ApiService.Models.MyFriends.FamilyImageUrl), source: this);

                                                                        grid4.Add(imageControl4);
                                                                        frame7.Content = grid4;
                                                                        // TranslationX shifts the drawn frame 7 units left
                                                                        // after layout, without changing the space the
                                                                        // layout reserved for it.
                                                                        frame7.TranslationX = -7;

                                                                        // CollectionView templates can return a plain View,
                                                                        // unlike the ListView template above, which needs a
                                                                        // Cell.
                                                                        return frame7;
                                                                    }
                                                                }),
                                                                WidthRequest = 34,
                                                                HeightRequest = 34
                                                            }.Bind(ItemsView.ItemsSourceProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.UserClubCollection)),
                                                        }
                                                    },
                                                    RowHeight = 200,
                                                    Rotation = 0d,
                                                    HasUnevenRows = false,
                                                    SeparatorVisibility = SeparatorVisibility.None
                                                };
                                                // Items come from PostItemsList and must expose the
                                                // UserPost properties bound in the item template.
                                                listView.Bind(ListView.ItemsSourceProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.PostItemsList));

                                                // Raises ListItemSelectCommand on ItemSelected. The
                                                // event arguments first pass through
                                                // AppHelper.GetListViewCurrentItem.
                                                AppEvents.EventToCommandBehavior eventToCommandBehavior = new AppEvents.EventToCommandBehavior
                                                {
                                                    EventName = nameof(listView.ItemSelected),
                                                    EventArgsConverter = item => AppHelper.GetListViewCurrentItem(item),
                                                };
                                                // In MAUI, behaviors do not inherit a
                                                // BindingContext, so it is bound to the list view's
                                                // context here. Without it, the Command binding
                                                // below would have no source.
                                                eventToCommandBehavior.Bind(BindingContextProperty, nameof(listView.BindingContext), source: listView);
                                                eventToCommandBehavior.Bind(AppEvents.EventToCommandBehavior.CommandProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.ListItemSelectCommand));
                                                // The behavior is attached only after both bindings
                                                // are set up.
                                                listView.Behaviors.Add(eventToCommandBehavior);

                                                // The list is shown only while IsFriend is true.
                                                listView.Bind(IsVisibleProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.MyFriendsInfo) + "." + nameof(GarriTix.Services.ApiService.Models.MyFriends.IsFriend));
                                                // Replaces the Margin = 0 from the initializer with
                                                // 12 units on the left and 6 on the right.
                                                listView.Margin = new Thickness(12, 0, 6, 0);

                                                // Row.List has a fixed height of 154, so the
                                                // 200-unit rows scroll within it.
                                                grid.Add(listView.Row(Row.List));
                                                {
                                                    // Status message below the list, bold, centred and
                                                    // truncated to one line.
                                                    Label label5 = new Label
                                                    {
                                                        Margin = 20,
                                                        FontAttributes = FontAttributes.Bold,
                                                        FontSize = 16,
                                                        HorizontalOptions = LayoutOptions.Center,
                                                        LineBreakMode = LineBreakMode.TailTruncation,
                                                        VerticalOptions = LayoutOptions.Center,
                                                        HorizontalTextAlignment = TextAlignment.Center
                                                    };
                                                    label5.Bind(Label.TextProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.ResultsStatus));

                                                    // Also tied to IsFriend, so it shows and hides
                                                    // together with the list above it.
                                                    label5.Bind(IsVisibleProperty, nameof(GarriTix.ViewModels.MyFriends.MyFriendsProfileViewModel.MyFriendsInfo) + "." + nameof(GarriTix.Services.ApiService.Models.MyFriends.IsFriend));

                                                    // Row.EmptySearch is the last row, with a fixed
                                                    // height of 90.
                                                    grid.Add(label5.Row(Row.EmptySearch));
                                                    // Content is assigned last, so the page receives the
                                                    // fully built tree in one step.
                                                    this.Content = grid;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Row indices for the outer grid. The declared order, starting at 0, must match the order used
    /// in Rows.Define, and grid1 reuses Icon as its only row.
    /// </summary>
    private enum Row
    {
        Icon,
        ImagesContainer,
        Name,
        Button,
        Hr,
        List,
        EmptySearch
    }

    /// <summary>
    /// Column indices for the badge strip in grid1. Icon is the 34-unit circle column and
    /// TextAlignCenter is the star text column.
    /// </summary>
    private enum Column
    {
        Icon,
        TextAlignCenter
    }
}
