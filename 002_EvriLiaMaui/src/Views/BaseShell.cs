/*
 * Base shell that routes messages from the default weak-reference messenger: server status updates
 * call ShowModulesCheck, and navigate messages are passed to NavigateToPage. Both hooks and
 * RegisterRoutes do nothing here, so subclasses override them. During navigation, the current view
 * model can veto going back, and re-selecting the tab already shown broadcasts a scroll-to-top
 * request.
 */
using CommunityToolkit.Mvvm.Messaging;
using EvriLia.Maui.Messages;
using EvriLia.Shared.ViewModels;

namespace EvriLia.Maui.Views;

public class BaseShell : Shell
{
    public BaseShell()
    {
        // The messenger keeps only a weak reference to this shell, so registering does not keep it
        // alive.
        WeakReferenceMessenger.Default.Register<object, TmServerStatusUpdateMessage>(
            this,
            (_, _) => { ShowModulesCheck(); }
        );

        WeakReferenceMessenger.Default.Register<object, TmAppShellNavigateMessage>(
            this,
            async (_, m) =>
            {
                await NavigateToPage(m.Value);
            }
        );
    }

    public virtual void ShowModulesCheck() { }

    public virtual void RegisterRoutes() { }

    public virtual async Task NavigateToPage(TmAppShellNavigateData navData)
    {
        await Task.FromResult(true);
    }

    protected override void OnNavigating(ShellNavigatingEventArgs args)
    {
        switch (args.Source)
        {
            case ShellNavigationSource.Pop:
            case ShellNavigationSource.PopToRoot:
            case ShellNavigationSource.Remove:
                // Going back is cancelled only for a BaseContentPage whose BaseViewModel returns
                // false from NavBackIsAllowed; other pages always go back.
                if (Current.CurrentPage is BaseContentPage page)
                {
                    if (page.BindingContext is BaseViewModel vm)
                    {
                        if (!vm.NavBackIsAllowed())
                        {
                            args.Cancel();
                        }
                    }
                }
                break;
            case ShellNavigationSource.ShellSectionChanged:
                // Equal locations mean the visible tab was tapped again; the message carries the
                // page's full type name so that page can react.
                if (
                    args.Current.Location.ToString() == args.Target.Location.ToString() 
                    &&  Current.CurrentPage != null
                )
                {
                    WeakReferenceMessenger.Default.Send(
                        new TmScrollTabularPageToTopMessage(Current.CurrentPage.GetType().ToString())
                    );
                }
                break;
        }
        base.OnNavigating(args);
    }
    protected override void OnNavigated(ShellNavigatedEventArgs args)
    {
        base.OnNavigated(args);
    }
}
public class TmAppShellNavigateData
{
    public string Tab { get; set; } = "";
    public string NavigateToPage { get; set; } = "";
}
