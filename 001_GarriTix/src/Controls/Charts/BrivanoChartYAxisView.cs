/*
 * Bindable MAUI view that feeds a BrivanoChartYAxis. ItemsSource and ValueType are bindable
 * properties whose change callbacks copy the new value onto the view's Chart when that chart is a
 * BrivanoChartYAxis. They then invalidate the surface so the axis repaints with the new entries or
 * units.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;

namespace GarriTix.Controls.Charts;

public class BrivanoChartYAxisView : ChartView
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
    nameof(ItemsSource),
    typeof(System.Collections.IEnumerable),
    typeof(BrivanoChartYAxisView),
    null,
    BindingMode.OneWay,
    propertyChanged: ItemsSourceChanged);


    /// <summary>
    /// Defaults to Weight; MAUI does not run the change callback for the default, so the chart's
    /// own ValueType is left unchanged until a different value is set.
    /// </summary>
    public static readonly BindableProperty ValueTypeProperty = BindableProperty.Create(
    nameof(ValueType),
    typeof(BrivanoEntryValueType),
    typeof(BrivanoChartYAxisView),
    BrivanoEntryValueType.Weight,    
    BindingMode.OneWay,
    propertyChanged: ValueTypeChanged); 


    public System.Collections.IEnumerable ItemsSource
    {
        get => (System.Collections.IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    
    public BrivanoEntryValueType ValueType
    {
        get => (BrivanoEntryValueType)GetValue(ValueTypeProperty);
        set => SetValue(ValueTypeProperty, value);
    }

    /// <summary>
    /// Static callback shared by all instances; the sender is cast back to this view, and any other
    /// bindable object is ignored.
    /// </summary>
    private static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var graphView = bindable as BrivanoChartYAxisView;
        if (graphView == null)
            return;

        // Only a List of BrivanoEntry is passed to the chart. Any other enumerable, including
        // null, leaves the chart's entries unchanged and skips the redraw.
        if (newValue is List<BrivanoEntry> collecionList)
        {
            // If Chart holds another chart type, the entries are not copied, but the surface below
            // is still invalidated.
            if (graphView.Chart is BrivanoChartYAxis chart)
            {
                chart.BrivanoEntries = collecionList;
            }

            // Requests a repaint so the axis labels are recomputed from the new entries.
            graphView.InvalidateSurface();
        }

        
    }
    
     private static void ValueTypeChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var graphView = bindable as BrivanoChartYAxisView;
        if (graphView == null)
            return;

        // A value that is not a BrivanoEntryValueType is ignored, and no redraw is requested.
        if (newValue is BrivanoEntryValueType valueType)
        {
            if (graphView.Chart is BrivanoChartYAxis chart)
            {
                chart.ValueType = valueType;
            }
            // Repaint so the title shows the units for the new measurement kind.
            graphView.InvalidateSurface();
        }


    }
    

    
}
