/*
 * Renders one data object as this view's content through a DataTemplate or DataTemplateSelector. A
 * change to the item or template, or setting the refresh flag to true, calls BuildItem, which
 * replaces Content using CreateTemplateForItem. A failure is logged and leaves Content null, and
 * HideOnNullContent then hides the view.
 */
using Microsoft.Maui.Controls;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;

namespace EvriLia.Maui.Controls;

public class TmItemControl : ContentView
{
    public static readonly BindableProperty ItemTemplateProperty =
        BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(TmItemControl), default(DataTemplate), BindingMode.TwoWay, null,
        propertyChanged: ItemTemplateChanged);

    public DataTemplate? ItemTemplate
    {
        get { return (DataTemplate?)GetValue(ItemTemplateProperty); }
        set { SetValue(ItemTemplateProperty, value); }
    }

    public static readonly BindableProperty RefreshProperty =
        BindableProperty.Create(nameof(Refresh), typeof(bool), typeof(TmItemControl), false, BindingMode.OneWay, null,
        propertyChanged: RefreshViewChanged);

    public bool Refresh
    {
        get { return (bool)GetValue(RefreshProperty); }
        set { SetValue(RefreshProperty, value); }
    }

    public static readonly BindableProperty ItemProperty =
        BindableProperty.Create(nameof(Item), typeof(object), typeof(TmItemControl), false, BindingMode.TwoWay, null,
        propertyChanged: SourceChanged);


    public object? Item
    {
        get { return GetValue(ItemProperty); }
        set { SetValue(ItemProperty, value); }
    }

    public bool HideOnNullContent { get; set; }

    private static void ItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var view = bindable as TmItemControl;
        view?.BuildItem();
    }

    private static void RefreshViewChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Only a change to true rebuilds. Setting it back to false does nothing, so the flag must
        // go false and then true to rebuild again.
        if ((bool)newValue)
        {
            var view = bindable as TmItemControl;
            view?.BuildItem();
        }
    }

    private static void SourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var view = bindable as TmItemControl;
        view?.BuildItem();
    }

    protected void BuildItem()
    {
        try
        {
            // Passing false makes a missing template give null content instead of a default label.
            Content = CreateTemplateForItem(this.Item, this.ItemTemplate, false);
        }
        catch (Exception ex)
        {
            ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug(ex.Message);
            this.Content = null;
        }
        finally
        {
            // This runs after success and failure alike, so visibility follows whether content
            // exists. When HideOnNullContent is false, visibility is left as it is.
            if (this.HideOnNullContent)
            {
                this.IsVisible = this.Content != null;
            }
        }
    }

    public static View? CreateTemplateForItem(object? item, DataTemplate? itemTemplate, bool createDefaultIfNoTemplate = true)
    {
        // A selector is asked for a template with the item and no container.
        var dataTemplate = itemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, null) : itemTemplate;

        if (dataTemplate == null)
        {
            // The fallback label showing the item's text is built only when
            // createDefaultIfNoTemplate is true.
            return createDefaultIfNoTemplate ? new Label() { Text = item.ToString() } : null;
        }

        var content = dataTemplate.CreateContent() as View;

        // A template whose root is not a View, such as a cell, falls back to a text label.
        if (content == null)
        {
            return new Label() { Text = item.ToString() };
        }

        // Bindings inside the template resolve against the item.
        content.BindingContext = item;

        return content;
    }
}
