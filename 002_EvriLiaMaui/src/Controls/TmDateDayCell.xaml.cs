/*
 * A calendar day cell whose content follows its DayItem property. Setting DayItem to a
 * TmCalendarSheetDayModel either hides the inner TmDateDayCellCtl element or shows it, makes the
 * model the binding context and copies DayNrLabelStyle onto DayNrLabel. The style is read only
 * when DayItem changes, so set DayNrLabelStyle first.
 */
using System.Runtime.CompilerServices;
using static System.Runtime.CompilerServices.RuntimeHelpers;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using System.Linq.Expressions;

namespace EvriLia.Maui.Controls;

public partial class TmDateDayCell : ContentView
{
    public TmDateDayCell()
    {
        InitializeComponent();
    }

    public Style DayNrLabelStyle
    {
        get => (Style)GetValue(DayNrLabelStyleProperty);
        set
        {
            if (DayNrLabelStyle != value)
            {
                SetValue(DayNrLabelStyleProperty, value);
            }
        }
    }

    private static void DayNrLabelStylePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        var ctl = (TmDateDayCell)bindable;
        // Writes the new value back through the setter, whose equality check sees it already
        // stored and skips a second SetValue.
        ctl.DayNrLabelStyle = (Style)newvalue;
    }

    public static readonly BindableProperty DayNrLabelStyleProperty =
        BindableProperty.CreateAttached(
            propertyName: "DayNrLabelStyle",
            returnType: typeof(Style),
            declaringType: typeof(TmDateDayCell),
            defaultValue: default(Style),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: DayNrLabelStylePropertyChanged);

    public object DayItem
    {
        get => (object)GetValue(DayItemProperty);
        set => SetValue(DayItemProperty, value);
    }

    private static void HandleDayItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null item is ignored, so the cell keeps its previous content and visibility.
        if (newValue == null)
            return;
        var ctl = (TmDateDayCell)bindable;
        // The property is typed object, but any non-null value other than this model throws
        // InvalidCastException here.
        var dayItem = (TmCalendarSheetDayModel)newValue;
        if (dayItem.IsVisible)
        {
            ctl.TmDateDayCellCtl.IsVisible = true;
            ctl.BindingContext = dayItem;
            ctl.DayNrLabel.Style = ctl.DayNrLabelStyle;
        }
        else
        {
            // A hidden cell keeps its old binding context and label style.
            ctl.TmDateDayCellCtl.IsVisible = false;
        }
    }

    public static BindableProperty DayItemProperty =
        BindableProperty.CreateAttached(
            propertyName: "DayItem",
            returnType: typeof(object),
            declaringType: typeof(TmDateDayCell),
            defaultValue: default(object),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: HandleDayItemPropertyChanged);
}
