/*
 * Adds a bindable ParentBindingContext to content views, so a child view can hold an object passed
 * in by a one-way binding, separate from its own BindingContext.
 */
namespace GarriTix.Controls
{
	public class BaseContentView : ContentView
    {
        public BaseContentView()
        {

        }

        /// <summary>
        /// Registered one-way with a null default, and the positional nulls fill validateValue,
        /// propertyChanging, coerceValue and defaultValueCreator in the Create signature.
        /// </summary>
        public static BindableProperty ParentBindingContextProperty = BindableProperty.Create(propertyName: "ParentBindingContext",
                                                                                              returnType: typeof(object),
                                                                                              declaringType: typeof(BaseContentView),
                                                                                              defaultValue: null,
                                                                                              defaultBindingMode: BindingMode.OneWay,
                                                                                              null,
                                                                                              propertyChanged: OnParentContextPropertyChanged,
                                                                                              null,
                                                                                              null,
                                                                                              null);

        /// <summary>
        /// Runs after the stored value has changed and writes that same value back through the
        /// wrapper, and a null new value is skipped.
        /// </summary>
        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // On object, this is reference equality, so two boxed copies of the same number count
            // as different.
            if (newValue != oldValue && newValue != null)
            {
                ((BaseContentView)bindable).ParentBindingContext = newValue;
            }
        }

        /// <summary>
        /// Gets and sets go through the bindable store, so bindings and the change callback see
        /// every write.
        /// </summary>
        public object ParentBindingContext
        {
            get => GetValue(ParentBindingContextProperty);
            set => SetValue(ParentBindingContextProperty, value);
        }
    }
}
