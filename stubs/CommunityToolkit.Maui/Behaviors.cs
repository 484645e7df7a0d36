// Stand-in for CommunityToolkit.Maui (not served here): EventToCommandBehavior, StatusBarBehavior and the toolkit xmlns.
using System.Reflection;
using System.Windows.Input;
using CommunityToolkit.Maui.Core;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui.Behaviors;

public class EventToCommandBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior),
        propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Register());
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
    public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

    VisualElement view;
    EventInfo eventInfo;
    Delegate handler;

    public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        view = bindable;
        if (!IsSet(BindingContextProperty))
            SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: bindable));
        Register();
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        Unregister();
        view = null;
        base.OnDetachingFrom(bindable);
    }

    void Register()
    {
        Unregister();
        if (view == null || string.IsNullOrEmpty(EventName))
            return;
        eventInfo = view.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"No event {EventName} on {view.GetType().Name}");
        handler = typeof(EventToCommandBehavior).GetMethod(nameof(OnTriggerHandled), BindingFlags.Instance | BindingFlags.NonPublic)!
            .CreateDelegate(eventInfo.EventHandlerType!, this);
        eventInfo.AddEventHandler(view, handler);
    }

    void Unregister()
    {
        if (eventInfo != null && handler != null)
            eventInfo.RemoveEventHandler(view, handler);
        eventInfo = null;
        handler = null;
    }

    protected virtual void OnTriggerHandled(object sender, object eventArgs)
    {
        var parameter = EventArgsConverter?.Convert(eventArgs, typeof(object), null, null) ?? eventArgs;
        if (Command?.CanExecute(parameter) == true)
            Command.Execute(parameter);
    }
}

/// <summary>
/// The generic form adds nothing here, so the command gets the same untyped parameter as the base
/// class; the toolkit's generic form passes it on as TType.
/// </summary>
public class EventToCommandBehavior<TType> : EventToCommandBehavior
{
}

/// <summary>
/// Setting the colour or style changes nothing on screen here, whereas the toolkit's behavior
/// applies them to the platform status bar.
/// </summary>
public class StatusBarBehavior : Behavior<Page>
{
    public static readonly BindableProperty StatusBarColorProperty = BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);
    public static readonly BindableProperty StatusBarStyleProperty = BindableProperty.Create(nameof(StatusBarStyle), typeof(StatusBarStyle), typeof(StatusBarBehavior), StatusBarStyle.Default);

    public Color StatusBarColor { get => (Color)GetValue(StatusBarColorProperty); set => SetValue(StatusBarColorProperty, value); }
    public StatusBarStyle StatusBarStyle { get => (StatusBarStyle)GetValue(StatusBarStyleProperty); set => SetValue(StatusBarStyleProperty, value); }
}
