/*
 * Builds, in code, the on-boarding page's pregnancy step: a heading, an explanation, a bound date
 * picker, a choice of who carries the baby, and a bordered panel offering help to calculate the
 * due date. LoadDataTemplate creates every control, sets its grid cell, style and text, and
 * attaches bindings to view-model members by path name. The finished tree is returned as one root
 * grid. Styles come from the application's resource dictionary, and texts come from AppResources.
 * Both are read once, when the tree is built.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using GarriTix.Resources.Translations;
using EvriLia.Maui.Controls;
using Grid = Microsoft.Maui.Controls.Grid;
using ScrollView = Microsoft.Maui.Controls.ScrollView;
using StackLayout = Microsoft.Maui.Controls.StackLayout;
using Style = Microsoft.Maui.Controls.Style;
using GarriTix.ViewModels.OnBoarding;
using EvriLia.Maui.Views;
using System.Runtime.CompilerServices;
namespace GarriTix.Views.OnBoarding;
    public partial class OnboardingTemplateView : global::EvriLia.Maui.Views.TemplateBaseContentPage
    {
        private sealed partial class TemplateLoader
        {
            /// <summary>
            /// Each call creates a new set of controls, so two returned trees share no control
            /// instances. The styles are looked up in Application.Current.Resources, so this must
            /// run after the application object exists. The dictionary indexer throws when a key is
            /// missing, so every style key used below has to be defined there. The values are
            /// copied in once, the way a static resource would be, so replacing a dictionary entry
            /// later does not restyle a tree that was already built.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The root grid has one star column and ten rows: six Auto rows, a Star row at
                // index 6, then three more Auto rows. This method fills only rows 0 to 5. Row 6
                // takes whatever height is left, which keeps the filled rows at the top. Rows 7 to
                // 9 get no children here, so their Auto height measures as zero.
                global::Microsoft.Maui.Controls.Grid content = new global::Microsoft.Maui.Controls.Grid();
                ((global::Microsoft.Maui.Controls.BindableObject)content).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["GridOnboardingTemplateStyleBase"]);
                ((global::Microsoft.Maui.Controls.Grid)content).ColumnDefinitions = new global::Microsoft.Maui.Controls.ColumnDefinitionCollection()
                {new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star)};
                ((global::Microsoft.Maui.Controls.Grid)content).RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection()
                {new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto)};
                // Row 0 holds the centred heading. Margin is set to a zero Thickness directly on
                // the control. A value set directly outranks a style setter whatever order they
                // are applied in, so any margin in "LabelStyleBabyLarge" is ignored.
                global::Microsoft.Maui.Controls.Label label = new global::Microsoft.Maui.Controls.Label();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 0);
                    ((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, default(global::Microsoft.Maui.Thickness));
                    ((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.Center);
                    ((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["LabelStyleBabyLarge"]);
                    ((global::Microsoft.Maui.Controls.BindableObject)label).SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, global::GarriTix.Resources.Translations.AppResources.Are_You_Expecting_Children);
                }
                ((global::Microsoft.Maui.Controls.Grid)content).Children.Add((global::Microsoft.Maui.IView)label);
                // Row 1 holds the explanatory text. As with the heading, the margin is forced to
                // zero over the style's value. The text is taken from AppResources at build time,
                // so a culture change afterwards does not update this label.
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
                // Row 2 holds the date picker. Its Date is bound TwoWay to ChildDate, so a date
                // the user picks is written back to the binding context. Its DateChangeCommand is
                // bound through a RelativeBindingSource in FindAncestorBindingContext mode. That
                // path is resolved against the nearest ancestor whose BindingContext is an
                // OnboardingTemplateViewModel, not against this template's own BindingContext. The
                // other bindings in this method have no source set, so they resolve against
                // whatever BindingContext this tree inherits.
                global::EvriLia.Maui.Controls.TmDatePicker tmDatePicker = new global::EvriLia.Maui.Controls.TmDatePicker();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)tmDatePicker).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 2);
                    ((global::Microsoft.Maui.Controls.BindableObject)tmDatePicker).SetBinding(global::EvriLia.Maui.Controls.TmDatePicker.DateProperty, new global::Microsoft.Maui.Controls.Binding("ChildDate", global::Microsoft.Maui.Controls.BindingMode.TwoWay));
                    ((global::Microsoft.Maui.Controls.BindableObject)tmDatePicker).SetBinding(global::EvriLia.Maui.Controls.TmDatePicker.DateChangeCommandProperty, new global::Microsoft.Maui.Controls.Binding("ValidateInputCommand", source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::GarriTix.ViewModels.OnBoarding.OnboardingTemplateViewModel))));
                    ((global::Microsoft.Maui.Controls.BindableObject)tmDatePicker).SetValue(global::EvriLia.Maui.Controls.TmDatePicker.EntryTitleProperty, global::GarriTix.Resources.Translations.AppResources.Estimated_Date_Of_Birth);
                    ((global::Microsoft.Maui.Controls.BindableObject)tmDatePicker).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["DatePickerDefaultStyle"]);
                }
                ((global::Microsoft.Maui.Controls.Grid)content).Children.Add((global::Microsoft.Maui.IView)tmDatePicker);
                // Row 3 holds the "who carries" heading. Its IsVisible is bound to
                // ShowCarryOptions, the same property as the row 4 choices, so the heading and the
                // choices appear and disappear together. When both are hidden, Auto rows 3 and 4
                // measure to zero height and the panel in row 5 moves up beneath the date picker.
                global::Microsoft.Maui.Controls.Label label3 = new global::Microsoft.Maui.Controls.Label();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)label3).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 3);
                    ((global::Microsoft.Maui.Controls.BindableObject)label3).SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new global::Microsoft.Maui.Controls.Binding("ShowCarryOptions"));
                    ((global::Microsoft.Maui.Controls.BindableObject)label3).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["LabelStyleBoldMicro"]);
                    ((global::Microsoft.Maui.Controls.BindableObject)label3).SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, global::GarriTix.Resources.Translations.AppResources.Who_Carries_The_Baby);
                    ((global::Microsoft.Maui.Controls.BindableObject)label3).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
                }
                ((global::Microsoft.Maui.Controls.Grid)content).Children.Add((global::Microsoft.Maui.IView)label3);
                // Row 4 is a fixed 50-unit-high horizontal row, with 4 units between children,
                // laid out as radio, label, radio, label. Every child is made InputTransparent, so
                // a tap anywhere on the row reaches only the TapGestureRecognizer added to the
                // stack itself. The choice therefore changes through CarrySwitchCommand, never
                // through the radio buttons' own input.
                global::Microsoft.Maui.Controls.HorizontalStackLayout horizontalStackLayout = new global::Microsoft.Maui.Controls.HorizontalStackLayout();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)horizontalStackLayout).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 4);
                    ((global::Microsoft.Maui.Controls.BindableObject)horizontalStackLayout).SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 50.0);
                    ((global::Microsoft.Maui.Controls.BindableObject)horizontalStackLayout).SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 4.0);
                    ((global::Microsoft.Maui.Controls.BindableObject)horizontalStackLayout).SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new global::Microsoft.Maui.Controls.Binding("ShowCarryOptions"));
                    ((global::Microsoft.Maui.Controls.BindableObject)horizontalStackLayout).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
                    // CarrySwitchCommand is bound without a source, so it resolves on the
                    // inherited BindingContext. No CommandParameter is set, which means the
                    // command cannot tell which half of the row was tapped. Its effect shows in
                    // the view only through the ICarryTheBaby and PartnerCarryTheBaby values bound
                    // below.
                    global::Microsoft.Maui.Controls.TapGestureRecognizer tapGestureRecognizer = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
                    {
                        ((global::Microsoft.Maui.Controls.BindableObject)tapGestureRecognizer).SetBinding(global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty, new global::Microsoft.Maui.Controls.Binding("CarrySwitchCommand"));
                    }
                    ((global::Microsoft.Maui.Controls.View)horizontalStackLayout).GestureRecognizers.Add((global::Microsoft.Maui.Controls.IGestureRecognizer)tapGestureRecognizer);
                    // The first radio button shows ICarryTheBaby. It shares the group name
                    // "privacy" with the second button, and RadioButton allows only one checked
                    // member per group. Setting one of the two checked in this tree therefore
                    // unchecks the other.
                    global::Microsoft.Maui.Controls.RadioButton radioButton = new global::Microsoft.Maui.Controls.RadioButton();
                    {
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton).SetValue(global::Microsoft.Maui.Controls.VisualElement.InputTransparentProperty, true);
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton).SetValue(global::Microsoft.Maui.Controls.RadioButton.GroupNameProperty, "privacy");
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton).SetBinding(global::Microsoft.Maui.Controls.RadioButton.IsCheckedProperty, new global::Microsoft.Maui.Controls.Binding("ICarryTheBaby"));
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["RadiobuttonBarBaseStyle"]);
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                    }
                    ((global::Microsoft.Maui.Controls.Layout)horizontalStackLayout).Children.Add((global::Microsoft.Maui.IView)radioButton);
                    // The label for the first option is also InputTransparent, so tapping the text
                    // falls through to the row's recognizer rather than being taken by the label.
                    // LineHeight 1.0 and a zero margin set here override any values for those
                    // properties in "LabelStyleNormalMedium".
                    global::Microsoft.Maui.Controls.Label label4 = new global::Microsoft.Maui.Controls.Label();
                    {
                        ((global::Microsoft.Maui.Controls.BindableObject)label4).SetValue(global::Microsoft.Maui.Controls.VisualElement.InputTransparentProperty, true);
                        ((global::Microsoft.Maui.Controls.BindableObject)label4).SetValue(global::Microsoft.Maui.Controls.Label.LineHeightProperty, 1.0);
                        ((global::Microsoft.Maui.Controls.BindableObject)label4).SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, default(global::Microsoft.Maui.Thickness));
                        ((global::Microsoft.Maui.Controls.BindableObject)label4).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["LabelStyleNormalMedium"]);
                        ((global::Microsoft.Maui.Controls.BindableObject)label4).SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, global::GarriTix.Resources.Translations.AppResources.I);
                    }
                    ((global::Microsoft.Maui.Controls.Layout)horizontalStackLayout).Children.Add((global::Microsoft.Maui.IView)label4);
                    // The second radio button shows PartnerCarryTheBaby and joins the same
                    // "privacy" group as the first. Like the first, it is InputTransparent, so it
                    // only reflects the bound value and never changes it on a tap of its own.
                    global::Microsoft.Maui.Controls.RadioButton radioButton2 = new global::Microsoft.Maui.Controls.RadioButton();
                    {
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton2).SetValue(global::Microsoft.Maui.Controls.VisualElement.InputTransparentProperty, true);
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton2).SetValue(global::Microsoft.Maui.Controls.RadioButton.GroupNameProperty, "privacy");
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton2).SetBinding(global::Microsoft.Maui.Controls.RadioButton.IsCheckedProperty, new global::Microsoft.Maui.Controls.Binding("PartnerCarryTheBaby"));
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton2).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["RadiobuttonBarBaseStyle"]);
                        ((global::Microsoft.Maui.Controls.BindableObject)radioButton2).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                    }
                    ((global::Microsoft.Maui.Controls.Layout)horizontalStackLayout).Children.Add((global::Microsoft.Maui.IView)radioButton2);
                    // The label for the second option gets the same input and spacing settings as
                    // the first label. This keeps both halves of the row the same height, and
                    // leaves the whole row as a single tap target for the gesture recognizer.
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
                // Row 5 holds a bordered panel styled by "StandardBorderJustRundCornerStyle". The
                // panel's inner grid is built next and assigned as the border's Content
                // afterwards.
                global::Microsoft.Maui.Controls.Border border = new global::Microsoft.Maui.Controls.Border();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)border).SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 5);
                    ((global::Microsoft.Maui.Controls.BindableObject)border).SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, global::Microsoft.Maui.Controls.Application.Current.Resources["StandardBorderJustRundCornerStyle"]);
                }
                // The inner grid has columns Star, Auto, Star and rows Star, Auto, Auto, Star, and
                // is centred vertically. The two star columns share the spare width equally, so
                // anything placed in the Auto column 1 ends up horizontally centred. The outer
                // star rows do the same for the two middle rows vertically, leaving equal space
                // above and below the content.
                global::Microsoft.Maui.Controls.Grid grid = new global::Microsoft.Maui.Controls.Grid();
                {
                    ((global::Microsoft.Maui.Controls.BindableObject)grid).SetValue(global::Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty, new global::Microsoft.Maui.Controls.ColumnDefinitionCollection()
                    {new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star)});
                    ((global::Microsoft.Maui.Controls.BindableObject)grid).SetValue(global::Microsoft.Maui.Controls.Grid.RowDefinitionsProperty, new global::Microsoft.Maui.Controls.RowDefinitionCollection()
                    {new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Star)});
                    ((global::Microsoft.Maui.Controls.BindableObject)grid).SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                    // The prompt sits in row 1 and spans all three columns, so its width is not
                    // limited to the Auto column used by the button. Thickness takes left, top,
                    // right, bottom. This margin (35, 35, 35, 10) together with the button's (35,
                    // 10, 35, 35) gives a 35-unit gap at the outer edges and 10 + 10 = 20 units
                    // between the prompt and the button.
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
                    // The button sits in row 2, column 1, the Auto column, so it is sized to its
                    // content and centred between the star columns. Its ControlStyle comes from
                    // "ButtonStyleSmallPrimary". IsValid is set to the constant true rather than
                    // bound. Its Command binds to HelpCalculateDueDateCommand on the inherited
                    // BindingContext.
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
                // The inner grid is assigned as the border's Content only after both of its
                // children are added. The border is then added last to the root grid, at the row 5
                // it was given when it was created.
                border.Content = grid;
                ((global::Microsoft.Maui.Controls.Layout)content).Children.Add((global::Microsoft.Maui.IView)border);
                // The root grid is returned typed as object, and the caller decides how the tree
                // is used. Nothing is kept in the loader after this return, so each returned tree
                // belongs only to its caller.
                return content;
            }
        }

    }
