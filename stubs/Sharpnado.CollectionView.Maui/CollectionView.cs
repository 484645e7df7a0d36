// Stand-in for Sharpnado.CollectionView.Maui (not served here): a scrolling stack that makes one view per item from the template.
using System.Collections;
using System.Collections.Specialized;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.CollectionView")]

namespace Sharpnado.CollectionView;

public enum CollectionViewLayout { Horizontal, Vertical }

public class CollectionView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CollectionView), propertyChanged: OnItemsSourceChanged);
    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CollectionView), propertyChanged: Rebuild);
    public static readonly BindableProperty CollectionLayoutProperty = BindableProperty.Create(nameof(CollectionLayout), typeof(CollectionViewLayout), typeof(CollectionView), CollectionViewLayout.Vertical, propertyChanged: Rebuild);
    public static readonly BindableProperty CollectionPaddingProperty = BindableProperty.Create(nameof(CollectionPadding), typeof(Thickness), typeof(CollectionView), default(Thickness), propertyChanged: Rebuild);
    public static readonly BindableProperty ItemWidthProperty = BindableProperty.Create(nameof(ItemWidth), typeof(double), typeof(CollectionView), 0d, propertyChanged: Rebuild);
    public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(CollectionView), 0d, propertyChanged: Rebuild);

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public CollectionViewLayout CollectionLayout { get => (CollectionViewLayout)GetValue(CollectionLayoutProperty); set => SetValue(CollectionLayoutProperty, value); }
    public Thickness CollectionPadding { get => (Thickness)GetValue(CollectionPaddingProperty); set => SetValue(CollectionPaddingProperty, value); }
    public double ItemWidth { get => (double)GetValue(ItemWidthProperty); set => SetValue(ItemWidthProperty, value); }
    public double ItemHeight { get => (double)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }

    static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var view = (CollectionView)bindable;
        if (oldValue is INotifyCollectionChanged oldItems)
            oldItems.CollectionChanged -= view.OnItemsChanged;
        if (newValue is INotifyCollectionChanged newItems)
            newItems.CollectionChanged += view.OnItemsChanged;
        view.Rebuild();
    }

    static void Rebuild(BindableObject bindable, object oldValue, object newValue) => ((CollectionView)bindable).Rebuild();

    void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

    /// <summary>
    /// Any change to the items, template, layout, padding or sizes builds every item view anew and
    /// replaces Content, so scroll position and per-item view state are lost. Sharpnado's native
    /// list updates its items in place.
    /// </summary>
    void Rebuild()
    {
        var horizontal = CollectionLayout == CollectionViewLayout.Horizontal;
        var stack = new StackLayout { Orientation = horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical, Padding = CollectionPadding };
        if (ItemsSource != null && ItemTemplate != null)
        {
            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template?.CreateContent();
                var itemView = content as View;
                // A ViewCell's View is taken out of the cell so that it can sit in the stack. An
                // item whose template gives neither a View nor a ViewCell is skipped.
                if (content is ViewCell cell)
                {
                    itemView = cell.View;
                    cell.View = null;
                }
                if (itemView == null)
                    continue;
                itemView.BindingContext = item;
                if (ItemWidth > 0)
                    itemView.WidthRequest = ItemWidth;
                if (ItemHeight > 0)
                    itemView.HeightRequest = ItemHeight;
                stack.Add(itemView);
            }
        }
        Content = new ScrollView { Orientation = horizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical, Content = stack };
    }
}

/// <summary>
/// This adds nothing here: the stub has no dragging or reordering, which Sharpnado provides.
/// </summary>
public class DraggableViewCell : ViewCell
{
}

// Used as {SizedDataTemplate Template=..., Size=...}; gives itself, the template with the item size along the list.
[AcceptEmptyServiceProvider]
public class SizedDataTemplate : IMarkupExtension<SizedDataTemplate>
{
    public DataTemplate Template { get; set; }
    public double Size { get; set; }

    public SizedDataTemplate ProvideValue(IServiceProvider serviceProvider) => this;
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
}
