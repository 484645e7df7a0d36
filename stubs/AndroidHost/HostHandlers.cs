// Stand-in for the Android host: handlers that carry the MauiContext in place of native views, and the context's services with the platform's dialogs.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace AndroidHost;

// Application and Window: no native object behind them, only the context; a window's new page is put on screen at once.
sealed class HostElementHandler(Action contentChanged = null) : ElementHandler<IElement, object>(Mapper)
{
    static readonly PropertyMapper<IElement, IElementHandler> Mapper = new() { ["Content"] = (h, _) => ((HostElementHandler)h).contentChanged?.Invoke() };
    readonly Action contentChanged = contentChanged;
    protected override object CreatePlatformElement() => new();
}

// A page on screen: navigation requests (NavigationPage) finish on the next turn of the UI loop.
sealed class HostPageHandler(IDispatcher ui) : ViewHandler<IView, object>(new PropertyMapper<IView, IViewHandler>(), new CommandMapper<IView, IViewHandler>
{
    ["RequestNavigation"] = (h, view, arg) => ((HostPageHandler)h).ui.Dispatch(() => ((IStackNavigation)view).NavigationFinished(((NavigationRequest)arg).NavigationStack))
})
{
    readonly IDispatcher ui = ui;
    protected override object CreatePlatformView() => new();
}

// A scroll view or a list: a scroll request is done at once (nothing native to move).
sealed class HostScrollHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, IViewHandler>(), new CommandMapper<IView, IViewHandler>
{
    [nameof(IScrollView.RequestScrollTo)] = (h, view, arg) => ((IScrollView)view).ScrollFinished()
})
{
    protected override object CreatePlatformView() => new();
}

// A web view: a page it is given loads at once; the load raises Navigating (HTML: about:blank), then Navigated unless the app cancels it.
sealed class HostWebHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, IViewHandler>
{
    [nameof(IWebView.Source)] = (h, view) =>
    {
        var url = (view as WebView)?.Source switch { UrlWebViewSource u => u.Url, HtmlWebViewSource => "about:blank", _ => null };
        if (url != null && !((IWebView)view).Navigating(WebNavigationEvent.NewPage, url))
            ((IWebView)view).Navigated(WebNavigationEvent.NewPage, url, WebNavigationResult.Success);
    }
})
{
    protected override object CreatePlatformView() => new();
}

// The app's services as the platform's MauiContext sees them, plus the alert, action sheet and prompt dialogs.
sealed class HostServices(IServiceProvider inner, HostRuntime host) : IServiceProvider, IKeyedServiceProvider
{
    public object GetService(Type serviceType) => inner.GetService(serviceType);

    public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)host.Alert,
        "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)host.Sheet,
        "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)host.Prompt,
        _ => (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey)
    };

    public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No keyed service {serviceType} '{serviceKey}'");
}
