/*
 * Renders one Data object through a data template or template selector by giving it to HostGrid as
 * a one-item BindableLayout source, and can move focus to the first input control of the result. A
 * change to Data rebuilds the layout, and when the first generated child is a Grid it is stored in
 * BaseGrid. That change then runs the focus search, which does nothing unless
 * SelectFirstInputControl is already true. Template and selector changes go straight to HostGrid.
 */
using EvriLia.Shared.ViewModels;

namespace EvriLia.Maui.Controls;

public partial class TmTemplatedContentPresenter : ContentView
{
    public TmTemplatedContentPresenter()
    {
        InitializeComponent();
    }

    public DataTemplateSelector? DataTemplateSelector
    {
        get => (DataTemplateSelector)GetValue(DataTemplateSelectorProperty);
        set => SetValue(DataTemplateSelectorProperty, value);
    }

    public DataTemplate? DataTemplate
    {
        get => (DataTemplate)GetValue(DataTemplateProperty);
        set => SetValue(DataTemplateProperty, value);
    }

    public object? Data
    {
        get => GetValue(DataProperty);
        set => SetValue(DataProperty, value);
    }

    public Grid BaseGrid
    {
        get => (Grid)GetValue(BaseGridProperty);
        set
        {
            SetValue(BaseGridProperty, value);
        }
    }

    /// <summary>
    /// Set this before Data so that the BaseGrid change that follows has something to focus; the
    /// setter skips writing a value that has not changed.
    /// </summary>
    public bool SelectFirstInputControl
    {
        get
        {
            return (bool)GetValue(SelectFirstInputControlProperty);
        }
        set
        {
            if (SelectFirstInputControl != value)
            {
                SetValue(SelectFirstInputControlProperty, value);
            }
        }
    }

    public static readonly BindableProperty DataTemplateSelectorProperty =
        BindableProperty.Create(nameof(DataTemplateSelector), typeof(DataTemplateSelector), typeof(TmTemplatedContentPresenter), null, propertyChanged: DataTemplateSelectorChanged);

    public static readonly BindableProperty DataTemplateProperty =
        BindableProperty.Create(nameof(DataTemplate), typeof(DataTemplate), typeof(TmTemplatedContentPresenter), null, propertyChanged: DataTemplateChanged);

    public static readonly BindableProperty DataProperty =
        BindableProperty.Create(nameof(Data), typeof(object), typeof(TmTemplatedContentPresenter), null, propertyChanged: DataChanged);

    public static readonly BindableProperty BaseGridProperty =
        BindableProperty.CreateAttached("BaseGrid", typeof(Grid), typeof(TmTemplatedContentPresenter), null, BindingMode.TwoWay, propertyChanged: BaseGridPropertyChanged);
    public static BindableProperty SelectFirstInputControlProperty = BindableProperty.CreateAttached(propertyName: nameof(SelectFirstInputControlProperty), returnType: typeof(bool), declaringType: typeof(ContentView), defaultValue: false, defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// Scans the direct children of HostGrid, not the grid passed in, and stops at the first child
    /// grid where an input control takes focus.
    /// </summary>
    static void BaseGridPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var templatedContentPresenter = (TmTemplatedContentPresenter)bindable;
        if (!templatedContentPresenter.SelectFirstInputControl)
        {
            return;
        }

        var grid = (Grid)newValue;
        foreach (var child in templatedContentPresenter.HostGrid.Children)
        {
            // The type must match exactly, so a class derived from Grid is skipped here.
            if (child.GetType() == typeof(Grid))
            {
                var found = SelectFirstInputChildControl((Grid)child);

                if (found)
	            {
                    return;
	            }
            }
        }
    }

    /// <summary>
    /// Looks only one level deep. It focuses the first direct child whose exact type is one of the
    /// four input controls and returns true, or returns false if none is found, so layouts nested
    /// inside the grid are not searched.
    /// </summary>
    static bool SelectFirstInputChildControl(Grid grid)
    {
        foreach (var child in grid.Children)
        {
            if (child.GetType() == typeof(TmDatePicker))
            {
                ((TmDatePicker)child).HasFocus = true;

                return true;
			}
            else if (child.GetType() == typeof(TmPicker))
			{
                ((TmPicker)child).HasFocus = true;

                return true;
			}
            else if (child.GetType() == typeof(TmEntry))
            {
                ((TmEntry)child).HasFocus = true;

                return true;
            }
            else if (child.GetType() == typeof(TmEditor))
            {
                ((TmEditor)child).HasFocus = true;

                return true;
            }
        }

        return false;
    }

    static void DataTemplateSelectorChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null selector is ignored, so clearing the property leaves the earlier selector on
        // HostGrid.
        if (bindable is TmTemplatedContentPresenter presenter &&
            newValue is DataTemplateSelector templateSelector)
        {
            BindableLayout.SetItemTemplateSelector(presenter.HostGrid, templateSelector);
        }
    }

    static void DataTemplateChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TmTemplatedContentPresenter presenter &&
            newValue is DataTemplate template)
        {
            BindableLayout.SetItemTemplate(presenter.HostGrid, template);
        }
    }

    static void DataChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TmTemplatedContentPresenter presenter)
        {
            // A TemplateObject is unwrapped so the template binds to its Item; any other value,
            // null included, becomes the only element of the source.
            if (newValue is TemplateObject templateObject)
            {
                BindableLayout.SetItemsSource(presenter.HostGrid, new object[] { templateObject.Item });
            }
            else
            {
                BindableLayout.SetItemsSource(presenter.HostGrid, new[] { newValue });
            }

            // Reads the first generated child right after the items source is set; if its type is
            // exactly Grid it becomes BaseGrid, which starts the focus search.
            if (presenter.HostGrid.Children[0].GetType() == typeof(Grid))
            {
                presenter.BaseGrid = (Grid)presenter.HostGrid.Children[0];
            }

        }
    }
}
