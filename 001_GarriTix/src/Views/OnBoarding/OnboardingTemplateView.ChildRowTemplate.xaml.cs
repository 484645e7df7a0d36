/*
 * Builds, in code, the visual for one child row of the onboarding template: a two-column grid with
 * a name entry, a birth-date picker and a remove control underneath the picker. Field values bind
 * to the row's own binding context, while the validation and removal commands are found by walking
 * up the visual tree to ancestors of particular view-model types. Styles are fetched by key
 * through FindTemplateResource, which checks the page's resources before the application's.
 */
using Microsoft.Maui.Controls.Shapes;

using System.Runtime.CompilerServices;

using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

using View = Microsoft.Maui.Controls.View;

namespace GarriTix.Views.OnBoarding;

public partial class OnboardingTemplateView : TemplateBaseContentPage
{
    /// <summary>
    /// Returns the grid as object. Cells: entry at row 0 column 0, date picker at row 0 column 1,
    /// and the remove controls at row 1 column 1, so row 1 column 0 stays empty.
    /// </summary>
    private object LoadChildDataTemplate()
    {
      // Both columns are Star, so the entry and picker split the width evenly. Both rows are Auto,
      // so the second row collapses to nothing when the remove controls are hidden.
      var __rootView = new global::Microsoft.Maui.Controls.Grid();
      __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
      __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
      __rootView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
      __rootView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
      var entry = new EvriLia.Maui.Controls.TmEntry();
      // A missing key yields null here, leaving the entry without a control style rather than
      // throwing.
      entry.SetValue(global::EvriLia.Maui.Controls.TmEntry.ControlStyleProperty, FindTemplateResource("EntryDefaultStyle"));
      entry.EntryTitle = global::GarriTix.Resources.Translations.AppResources.Name;
      {
        // Uses the binding's default mode for TextProperty, unlike the date picker below, which
        // asks for TwoWay explicitly.
        var binding = new global::Microsoft.Maui.Controls.Binding("ChildName");
        entry.SetBinding(global::EvriLia.Maui.Controls.TmEntry.TextProperty, binding);
      }
      {
        // FindAncestorBindingContext climbs the tree to the first ancestor whose BindingContext is
        // an OnboardingTemplateViewModel. The step is then re-validated on every text change. If
        // no such ancestor exists, the command stays unset.
        var binding = new global::Microsoft.Maui.Controls.Binding("TemplateValidateStepCommand", source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::GarriTix.ViewModels.OnBoarding.OnboardingTemplateViewModel)));
        entry.SetBinding(global::EvriLia.Maui.Controls.TmEntry.TextChangeCommandProperty, binding);
      }
      __rootView.Children.Add(entry);
      var datePicker = new global::EvriLia.Maui.Controls.TmDatePicker();
      // No Row is set, so the picker lands in row 0, to the right of the entry. Thickness(2, 0)
      // means 2 units left and right, none top and bottom.
      datePicker.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
      datePicker.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(2d, 0d));
      {
        // TwoWay, so a date picked by the user is written back to BirthDate on the row model.
        var binding = new global::Microsoft.Maui.Controls.Binding("BirthDate", global::Microsoft.Maui.Controls.BindingMode.TwoWay);
        datePicker.SetBinding(global::EvriLia.Maui.Controls.TmDatePicker.DateProperty, binding);
      }
      {
        var binding = new global::Microsoft.Maui.Controls.Binding("TemplateValidateStepCommand", source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::GarriTix.ViewModels.OnBoarding.OnboardingTemplateViewModel)));
        datePicker.SetBinding(global::EvriLia.Maui.Controls.TmDatePicker.DateChangeCommandProperty, binding);
      }
      datePicker.EntryTitle = global::GarriTix.Resources.Translations.AppResources.Date_Of_Birth;
      {
        // DateToDay is read from the row's own context and caps the selectable date.
        var binding = new global::Microsoft.Maui.Controls.Binding("DateToDay");
        datePicker.SetBinding(global::EvriLia.Maui.Controls.TmDatePicker.MaximumDateProperty, binding);
      }
      datePicker.Style = (global::Microsoft.Maui.Controls.Style)FindTemplateResource("DatePickerDefaultStyle");
      __rootView.Children.Add(datePicker);
      // Placed in row 1 under the picker and aligned End, so the icon and text hug the right edge.
      var horizontalStackLayout = new global::Microsoft.Maui.Controls.HorizontalStackLayout();
      horizontalStackLayout.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
      horizontalStackLayout.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
      horizontalStackLayout.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
      var label = new global::Microsoft.Maui.Controls.Label();
      label.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
      label.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(2d, 7d, 2d, 0d));
      label.SetValue(global::Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.End);
      {
        // Both the icon and the text bind to ShowRemove, so they show or hide together. When both
        // are hidden, the Auto row takes no height.
        var binding = new global::Microsoft.Maui.Controls.Binding("ShowRemove");
        label.SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, binding);
      }
      // Text colour is set locally. Local values outrank style setters, so assigning Style on the
      // next line does not override it.
      label.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, EvriLia.Maui.Resources.Theming.AppColors.Primary500Color);
      label.Style = (global::Microsoft.Maui.Controls.Style)FindTemplateResource("LabelStyleIconFontSmall");
      label.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "\uEA1B");
      label.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
      label.SetValue(global::Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.Center);
      {
        var tapGestureRecognizer = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
        {
          // The command lives on the ancestor whose context is a ChildrenTemplateModel, not on the
          // row itself. This lets one list-level command serve every row.
          var binding = new global::Microsoft.Maui.Controls.Binding("RemoveChildCommand", source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::GarriTix.ViewModels.OnBoarding.ChildrenTemplateModel)));
          tapGestureRecognizer.SetBinding(global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty, binding);
        }
        {
          // Binding to "." passes the row's own binding context as the parameter, so the command
          // receives the exact child item to remove.
          var binding = new global::Microsoft.Maui.Controls.Binding(".");
          tapGestureRecognizer.SetBinding(global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandParameterProperty, binding);
        }
        label.GestureRecognizers.Add(tapGestureRecognizer);
      }
      horizontalStackLayout.Children.Add(label);
      // The text carries its own tap recognizer with the same bindings as the icon, so a tap on
      // either one removes the row.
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
      // Adding the stack layout last completes the grid before it is handed back.
      __rootView.Children.Add(horizontalStackLayout);
      return __rootView;
    }

    /// <summary>
    /// Looks up a resource by key, first in the page's Resources and then in the current
    /// application's Resources. A key present in both resolves to the page's value.
    /// </summary>
    private object FindTemplateResource(string key)
    {
      if (Resources != null && Resources.TryGetValue(key, out var value))
        return value;
      // Application.Current can be null, for example when no application has been created yet. In
      // that case the lookup skips straight to returning null.
      if (global::Microsoft.Maui.Controls.Application.Current != null && global::Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue(key, out value))
        return value;
      // Callers cast the result to Style. A null result therefore gives a control with no style,
      // not an exception.
      return null;
    }
}
