// Stand-in for the Android host: starts the MAUI app headless (UI thread, Essentials, handlers, lifecycle) and acts on it as the user does.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using BarcodeScanning;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;

namespace AndroidHost;

public sealed class HostRuntime(TextWriter echo = null) : IPlatformApplication, IDisposable
{
    sealed record Dialog(string Text, string[] Buttons, bool FreeText, Action<string> Resolve);

    readonly List<string> lines = new();
    readonly Queue<string> picks = new();
    readonly Queue<Dialog> dialogs = new();
    HostDispatcher ui;
    MauiContext windowContext;
    TextWriter console;
    Page shown;
    InputView typed; // the field typed in last has the keyboard's focus

    public event Action<string> Output;
    public MauiApp MauiApp { get; private set; }
    public IServiceProvider Services => MauiApp?.Services;
    IApplication IPlatformApplication.Application => App;
    public Application App { get; private set; }
    public Window Window { get; private set; }
    public bool Running { get; private set; }
    public string[] Lines { get { lock (lines) return lines.ToArray(); } }
    public Page CurrentPage => Run(CurrentOnScreen);
    public string OpenDialog { get { lock (dialogs) return dialogs.Count > 0 ? dialogs.Peek().Text : null; } }

    // As Android does: UI thread, platform services, CreateMauiApp, the app's handler, a window from the app, then Created (OnStart) and Activated.
    public void Start(Func<MauiApp> create, string dataDir)
    {
        Directory.CreateDirectory(dataDir);
        HostTrust.Install();
        console = Console.Out;
        Console.SetOut(new LineWriter(Emit));
        ui = new HostDispatcher { OnError = Error, AfterEach = Sync };
        DispatcherProvider.SetCurrent(ui);
        HostEssentials.Install(dataDir, () => (App?.GetType() ?? create.Method.DeclaringType).Assembly, Emit, picks, ui);
        IPlatformApplication.Current = this;
        Run(() =>
        {
            MauiApp = create();
            var app = MauiApp.Services.GetRequiredService<IApplication>();
            App = (Application)app;
            Attach(app, new HostElementHandler(), new MauiContext(new HostServices(MauiApp.Services, this)));
            var scope = MauiApp.Services.CreateScope();
            windowContext = new MauiContext(new HostServices(scope.ServiceProvider, this));
            foreach (var service in scope.ServiceProvider.GetServices<IMauiInitializeScopedService>())
                service.Initialize(scope.ServiceProvider);
            Window = (Window)app.CreateWindow(new ActivationState(windowContext));
            Attach(Window, new HostElementHandler(Sync), windowContext);
            Sync();
            ((IWindow)Window).Created();
            ((IWindow)Window).Activated();
            Running = true;
        });
    }

    public T Run<T>(Func<T> work) => ui.Invoke(work);
    public void Run(Action work) => ui.Invoke(() => { work(); return 0; });

    // One input line; returns the output lines written while it ran.
    public string Execute(string commandLine)
    {
        var from = Lines.Length;
        var parts = commandLine.Trim().Split(' ', 2);
        var (cmd, rest) = (parts[0], parts.Length > 1 ? parts[1].Trim() : "");
        try
        {
            if (cmd == "wait" && rest != "")
                Thread.Sleep(int.Parse(rest));
            else if (cmd == "wait")
                WaitIdle();
            else if (cmd == "quit")
                Dispose();
            else if (cmd != "" && !cmd.StartsWith('#'))
                Run(() => { Command(cmd, rest); Sync(); });
        }
        catch (Exception e)
        {
            Error(e);
        }
        return string.Join("\n", Lines.Skip(from));
    }

    // Until the UI loop has nothing queued, delayed or awaited, or a dialog waits for the user.
    public bool WaitIdle(int timeoutMs = 15000)
    {
        var watch = Stopwatch.StartNew();
        for (var calm = 0; watch.ElapsedMilliseconds < timeoutMs; Thread.Sleep(20))
            if ((calm = ui.IsIdle || OpenDialog != null ? calm + 1 : 0) >= 3)
                return true;
        Emit($"wait: still busy after {timeoutMs} ms");
        return false;
    }

    public void Dispose()
    {
        if (ui == null)
            return;
        Running = false;
        ui.Stop();
        Console.SetOut(console);
        ui = null;
    }

    void Command(string cmd, string rest)
    {
        var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0 && cmd is "do" or "set" or "tap" or "touch" or "type" or "key" or "scan" or "push" or "pick")
            throw new HostError($"{cmd}: missing argument");
        var page = CurrentOnScreen();
        switch (cmd)
        {
            case "page": ShowPage(page); break;
            case "do": Do(page.BindingContext, args[0], args.Length > 1 ? rest[args[0].Length..].Trim() : null); break;
            case "set": Set(page.BindingContext, args[0], rest[args[0].Length..].Trim()); break;
            case "tap": Tap(page, rest); break;
            case "touch": Touch(page, args); break;
            case "scroll": Scroll(page, rest); break;
            case "type": Type(page, rest); break;
            case "key" when rest == "Enter" && typed is Entry entry && Shown(entry) && Tree(page).Contains(entry): entry.SendCompleted(); break; // return/search key: Completed and ReturnCommand
            case "key": throw new HostError($"key: no field takes {rest}");
            case "back": if (!((IWindow)Window).BackButtonClicked()) Emit("back: not handled, the app would close"); break;
            case "answer": Answer(rest); break;
            case "sleep": ((IWindow)Window).Deactivated(); ((IWindow)Window).Stopped(); break;
            case "resume": ((IWindow)Window).Resumed(); ((IWindow)Window).Activated(); break;
            case "pick":
                lock (picks)
                {
                    picks.Clear(); // a pick replaces one that no picker took
                    foreach (var file in args)
                        picks.Enqueue(file);
                }
                NativeMedia.MediaGallery.QueueFiles(args.Select(Path.GetFullPath).ToArray()); // hook: stubs/Plugins NativeMedia
                break;
            case "push":
                var data = args.Select(a => a.Split('=', 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
                ((Plugin.Firebase.CloudMessaging.FirebaseCloudMessagingImplementation)Plugin.Firebase.CloudMessaging.CrossFirebaseCloudMessaging.Current).SimulateTap(data); // hook: stubs/Plugins Plugin.Firebase
                break;
            case "scan":
                var camera = Tree(page).OfType<CameraView>().FirstOrDefault() ?? throw new HostError("scan: no camera on this page");
                var format = args.Length > 1 ? Enum.Parse<BarcodeFormats>(args[1], true)
                    : args[0].All(char.IsDigit) ? args[0].Length switch { 13 => BarcodeFormats.Ean13, 8 => BarcodeFormats.Ean8, 12 => BarcodeFormats.Upca, _ => BarcodeFormats.Code128 }
                    : camera.BarcodeSymbologies.HasFlag(BarcodeFormats.QRCode) ? BarcodeFormats.QRCode : BarcodeFormats.DataMatrix; // text: the 2D code the camera looks for
                camera.Detect(args[0], format); // hook: stubs/BarcodeScanning.Native.Maui
                break;
            default: Emit($"unknown command: {cmd}"); break;
        }
    }

    // ---- what is on screen

    void Attach(IElement element, IElementHandler handler, IMauiContext context)
    {
        handler.SetMauiContext(context);
        element.Handler = handler;
    }

    // The window's page down to the page shown (modal, Shell section, NavigationPage, flyout detail, tab); each gets a handler as the platform renders it.
    Page CurrentOnScreen()
    {
        var modals = Window.Navigation.ModalStack;
        Page page = modals.Count > 0 ? modals[^1] : Window.Page, last = null;
        while (page != null && page != last)
        {
            last = page;
            if (page.Handler == null)
                Attach(page, new HostPageHandler(ui), windowContext);
            foreach (var view in Tree(page).Where(e => e is ScrollView or ItemsView or WebView && e.Handler == null)) // a list without one ignores the app's ScrollTo
                Attach(view, view is WebView ? new HostWebHandler() : new HostScrollHandler(), windowContext);
            if (page is Shell shell && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content && content.Page == null)
                content.GetOrCreateContent();
            page = page switch
            {
                Shell s => s.CurrentPage,
                NavigationPage n => n.CurrentPage,
                FlyoutPage f => f.Detail,
                TabbedPage t => t.CurrentPage,
                _ => page
            };
        }
        return last;
    }

    void Sync()
    {
        if (Window == null)
            return;
        for (var i = 0; i < 5; i++)
        {
            var page = CurrentOnScreen();
            if (page == shown)
                return;
            shown = page;
            if (page != null)
                Emit($"PAGE {page.GetType().Name} \"{Line(page.Title)}\"");
        }
    }

    // The visual tree with a ListView's header and footer, a label's spans and a list's items in view (the platform lays these out, not the tree).
    static IEnumerable<Element> Tree(Element root) =>
        new[] { root }.Concat(((IVisualTreeElement)root).GetVisualChildren().OfType<Element>().Union(InView(root))
            .Concat(root is ListView list ? new[] { list.HeaderElement, list.FooterElement }.Where(e => e != null) : [])
            .Concat(root is Label { FormattedText: { } text } ? text.Spans : []).SelectMany(Tree));

    // A CollectionView or ListView builds its items' templates for the items in view, as the platform does; the host lays out
    // no screen, so in view are ten items from the first the list last reported in view (`scroll`), else from its start.
    static readonly ConditionalWeakTable<Element, List<(object Item, DataTemplate Template, Element View)>> realized = new();
    static readonly ConditionalWeakTable<Element, StrongBox<int>> firstInView = new();

    static IEnumerable<Element> InView(Element list)
    {
        var (source, template) = list switch { ItemsView v => (v.ItemsSource, v.ItemTemplate), ListView l => (l.ItemsSource, l.ItemTemplate), _ => (null, null) };
        if (source == null || template == null)
            return [];
        if (!realized.TryGetValue(list, out var old)) // first seen: the platform's list follows the app's ScrollTo, a new source starts at its top,
        {                                              // and an item replaced in its source is drawn anew
            realized.Add(list, old = new());
            list.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName != "ItemsSource")
                    return;
                firstInView.Remove(list);
                Watch();
            };
            void Watch() => (Prop(list.GetType(), "ItemsSource").GetValue(list) as INotifyCollectionChanged)?.CollectionChanged += (_, e) =>
            {
                if (e.Action != NotifyCollectionChangedAction.Replace)
                    return;
                foreach (var x in old.Where(x => e.OldItems.Contains(x.Item)).ToList())
                {
                    old.Remove(x);
                    if (x.View != null)
                        list.RemoveLogicalChild(x.View);
                }
            };
            Watch();
            if (list is ItemsView items)
                items.ScrollToRequested += (_, e) => ScrolledTo(items, e);
        }
        var first = firstInView.TryGetValue(list, out var box) ? box.Value : 0;
        var now = source.Cast<object>().Skip(first).Take(10).Select(item => (Item: item, Template: template is DataTemplateSelector s ? s.SelectTemplate(item, list) : template))
            .Select(x => old.FirstOrDefault(o => o.Item == x.Item && o.Template == x.Template) is { View: not null } kept ? kept : (x.Item, x.Template, View: x.Template?.CreateContent() as Element)).ToList();
        if (!now.Select(x => x.View).SequenceEqual(old.Select(x => x.View)))
        {
            foreach (var x in old.Where(x => x.View != null))
                list.RemoveLogicalChild(x.View);
            foreach (var x in now.Where(x => x.View != null))
            {
                x.View.BindingContext = x.Item;
                list.AddLogicalChild(x.View);
            }
            old.Clear();
            old.AddRange(now);
        }
        return now.Select(x => x.View is ViewCell cell ? cell.View : x.View).Where(v => v != null);
    }

    // The ten in view put the item at the start, the end, the middle, or (MakeVisible) move only as far as it needs.
    static void ScrolledTo(ItemsView list, ScrollToRequestEventArgs e)
    {
        var index = e.Mode == ScrollToMode.Position ? e.Index : list.ItemsSource?.Cast<object>().ToList().IndexOf(e.Item) ?? -1;
        var first = firstInView.TryGetValue(list, out var box) ? box.Value : 0;
        if (index >= 0)
            firstInView.AddOrUpdate(list, new StrongBox<int>(Math.Max(0, e.ScrollToPosition switch
            {
                ScrollToPosition.Start => index, ScrollToPosition.End => index - 9, ScrollToPosition.Center => index - 4,
                _ => index < first ? index : index > first + 9 ? index - 9 : first
            })));
    }

    // By x:Name (the page's or a control's name scope), StyleId/AutomationId, else by its Text.
    // On screen: neither it nor a parent is hidden.
    static bool Shown(Element e) => e is not VisualElement { IsVisible: false } && (e.Parent == null || Shown(e.Parent));

    static string TextOf(Element e) => (Prop(e.GetType(), "Text")?.GetValue(e) as string)?.Trim();

    static Element Find(Page page, string key)
    {
        var all = Tree(page).ToList();
        bool HasText(Element e, string text) => Same(TextOf(e)?.Split('\n')[0], text) // a text of several lines by its first line
            || e is Image or ImageButton && ((IImageSourcePart)e).Source is FileImageSource { File: { } file } && (Same(file, text) || Same(Path.GetFileNameWithoutExtension(file), text)); // an image by its file
        if (Regex.Match(key, @"^(.+)#(\d+)$") is { Success: true } nth) // where several on screen show one text: the n-th of them
            return all.Where(Shown).Where(e => HasText(e, nth.Groups[1].Value)).ElementAtOrDefault(int.Parse(nth.Groups[2].Value) - 1) ?? throw new HostError($"no element \"{key}\" on {page.GetType().Name}");
        return all.Select(e => NameScope.GetNameScope(e)?.FindByName(key) as Element).FirstOrDefault(e => e != null)
            ?? all.FirstOrDefault(e => e.StyleId == key || e.AutomationId == key)
            ?? all.Where(Shown).Concat(all).FirstOrDefault(e => HasText(e, key))
            ?? throw new HostError($"no element \"{key}\" on {page.GetType().Name}");
    }

    void ShowPage(Page page)
    {
        Emit($"PAGE {page.GetType().Name} \"{Line(page.Title)}\"");
        var context = page.BindingContext;
        if (context != null)
        {
            Emit($"  BindingContext {context.GetType().Name}");
            var props = context.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0).ToList();
            foreach (var p in props.Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType)))
                Emit($"  {p.Name} = {Show(() => p.GetValue(context))}");
            Emit("  commands: " + string.Join(", ", props.Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)).Select(p => p.Name)));
        }
        foreach (var list in Tree(page).Where(e => e is ItemsView or ListView && Shown(e)).ToList()) // each item in view: the texts its template shows
            foreach (var view in InView(list))
                Emit($"  {list.StyleId ?? list.GetType().Name}: {string.Join(" | ", Tree(view).Where(Shown).Select(TextOf).Where(t => t is { Length: > 0 } && !t.All(c => c >= '\uE000' && c <= '\uF8FF')))}");
        if (dialogs.Count > 0)
            Emit("  open: " + dialogs.Peek().Text);
    }

    static string Show(Func<object> get)
    {
        try
        {
            var value = get();
            return value switch
            {
                null => "null",
                string s => $"\"{Line(s.Length > 120 ? s[..120] + "..." : s)}\"",
                IEnumerable e => $"[{e.Cast<object>().Count()} items]",
                DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => Line(value.ToString())
            };
        }
        catch (Exception e)
        {
            return $"<{(e.InnerException ?? e).GetType().Name}>";
        }
    }

    // ---- acting

    void Do(object context, string path, string arg)
    {
        if (Resolve(context, path) is not ICommand command)
            throw new HostError($"do: {path} is not a command");
        var type = command.GetType();
        while (type != null && !type.IsGenericType)
            type = type.BaseType;
        var param = arg == null ? null : TryResolve(context, arg, out var value) ? value : Convert(arg, type?.GetGenericArguments()[0] ?? typeof(object));
        if (!command.CanExecute(param))
            Emit($"do: {path} cannot execute now");
        else
            command.Execute(param);
    }

    void Set(object context, string path, string text)
    {
        var dot = path.LastIndexOf('.');
        var target = dot < 0 ? context : Resolve(context, path[..dot]);
        var prop = Prop(target.GetType(), path[(dot + 1)..]) ?? throw new HostError($"set: no property {path}");
        object found = null;
        var item = !prop.PropertyType.IsValueType && prop.PropertyType != typeof(string) && text != "null" && TryResolve(context, text, out found); // a property path: an item of a list
        prop.SetValue(target, item ? found ?? throw new HostError($"set: no {text}") : Convert(text, prop.PropertyType));
    }

    void Tap(Page page, string key)
    {
        // The tab bar belongs to the platform's window, not to the page: a tab is tapped by its title or route; a hidden tab is not in it.
        if (Window?.Page is Shell shell && shell.Items.SelectMany(i => i.Items).SelectMany(t => t.Items)
                .FirstOrDefault(c => string.Equals(c.Title, key, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Route, key, StringComparison.OrdinalIgnoreCase)) is { } tab)
        {
            if (tab.IsVisible)
                _ = shell.GoToAsync("//" + tab.Route);
            else
                Emit($"tap: {key} is not on screen");
            return;
        }
        // A link in a web view's page: the finger's tap raises the web view's Navigating with the link's address.
        foreach (var web in Tree(page).OfType<WebView>().Where(Shown))
            if (Links(web).FirstOrDefault(a => Same(a.Text, key) || Same(a.Href, key)) is { Href: { } href })
            {
                ((IWebView)web).Navigating(WebNavigationEvent.NewPage, href);
                return;
            }
        var found = Find(page, key);
        if (!Shown(found))
        {
            Emit($"tap: {key} is not on screen");
            return;
        }
        // An element that takes no tap itself passes it to the controls on it, as the finger lands on them (each up to the page).
        IEnumerable<Element> Up(Element e) => e == null || e == page.Parent ? [] : new[] { e }.Concat(Up(e.Parent));
        foreach (var e in Up(found).Concat(Tree(found).Skip(1).Where(Shown).SelectMany(Up)))
        {
            if (e is VisualElement { IsEnabled: false })
            {
                Emit($"tap: {key} is disabled");
                return;
            }
            if (Transparent(e))
                continue; // the touch passes through to the parent
            var taps = (e as IGestureRecognizers)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? [];
            switch (e)
            {
                case IButtonController button: button.SendClicked(); return;
                case CheckBox box: box.IsChecked = !box.IsChecked; return;
                case Microsoft.Maui.Controls.Switch toggle: toggle.IsToggled = !toggle.IsToggled; return;
                case RadioButton radio: radio.IsChecked = true; return;
                case IGestureRecognizers when taps.Count > 0: // each tap recognizer of the view (or span: from its label) fires
                    foreach (var tap in taps)
                        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tap, [e as View ?? e.Parent?.Parent, null]);
                    return;
                case View when e.Parent is SelectableItemsView { SelectionMode: SelectionMode.Multiple } list: // on a multi-select list it adds the item or takes it out
                    if (!list.SelectedItems.Remove(e.BindingContext))
                        list.SelectedItems.Add(e.BindingContext);
                    return;
                case View when e.Parent is SelectableItemsView { SelectionMode: not SelectionMode.None } list: // a tap on a list's item selects it
                    list.SelectedItem = e.BindingContext;
                    return;
                case View when e.Parent is ViewCell { Parent: ListView list }:
                    list.SelectedItem = e.BindingContext;
                    return;
            }
        }
        Emit($"tap: nothing to tap at {key}");
    }

    // The links of a web view's page (HTML it was given): address and the text shown.
    static IEnumerable<(string Href, string Text)> Links(WebView web) =>
        Regex.Matches((web.Source as HtmlWebViewSource)?.Html ?? "", @"<a\s[^>]*href=""([^""]*)""[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
            .Select(m => (m.Groups[1].Value, Regex.Replace(Regex.Replace(m.Groups[2].Value, "<[^>]*>", " "), @"\s+", " ").Trim()));

    // Input transparent, or inside an element that is and cascades it to its children (as a layout does unless told not to).
    static bool Transparent(Element e) => e is VisualElement { InputTransparent: true }
        || e.Parent is VisualElement and not Page and not Layout { InputTransparent: true, CascadeInputTransparent: false } && Transparent(e.Parent);

    // A finger flings a list to its end: the platform reports the last items as visible (Scrolled), and the remaining-items threshold when it is set.
    static void Scroll(Page page, string key)
    {
        if (Find(page, key) is not ItemsView list)
            throw new HostError($"scroll: {key} is not a list");
        var count = list.ItemsSource?.Cast<object>().Count() ?? 0;
        if (count == 0)
            throw new HostError($"scroll: {key} is empty");
        var first = Math.Max(0, count - 3);
        firstInView.AddOrUpdate(list, new StrongBox<int>(first));
        list.SendScrolled(new ItemsViewScrolledEventArgs { VerticalDelta = 1, FirstVisibleItemIndex = first, CenterItemIndex = (first + count - 1) / 2, LastVisibleItemIndex = count - 1 });
        if (list.RemainingItemsThreshold >= 0) // the last item is in view, so the threshold is reached
            list.SendRemainingItemsThresholdReached();
    }

    // The keyboard writes the input control's Text from the platform side; the field's bindings carry it on.
    // A date picker takes its Date (yyyy-MM-dd) as the date dialog's OK sets it, a list picker its item by the item's text.
    // The field is found by its x:Name or by a title or placeholder of the control around it (the longest that matches).
    void Type(Page page, string rest)
    {
        var words = rest.Split(' ');
        for (var n = words.Length; n > 0; n--)
        {
            var key = string.Join(' ', words[..n]);
            var field = Field(page, key);
            if (field == null)
                continue;
            var text = string.Join(' ', words[n..]);
            if (!field.IsEnabled || field is InputView { IsReadOnly: true })
                Emit($"type: {key} takes no input");
            else if (field is DatePicker date)
                date.Date = DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ? day : throw new HostError($"type: {text} is no date (yyyy-MM-dd)");
            else if (field is Picker picker)
                picker.SelectedIndex = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => Same(i, text)) ?? throw new HostError($"type: {key} has no item {text}"));
            else
                ((ITextInput)(typed = (InputView)field)).Text = text;
            return;
        }
        throw new HostError($"type: no field {words[0]} on {page.GetType().Name}");
    }

    static View Field(Page page, string key)
    {
        var all = Tree(page).ToList();
        return all.Select(e => NameScope.GetNameScope(e)?.FindByName(key) as Element)
            .Concat(all.Where(e => e.StyleId == key || e is not Page && e.GetType().GetProperties().Any(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0
                && (p.Name.EndsWith("Title") || p.Name.EndsWith("Placeholder")) && Same(p.GetValue(e) as string, key))))
            .Select(e => e == null ? null : Tree(e).OfType<View>().FirstOrDefault(v => v is InputView or DatePicker or Picker))
            .FirstOrDefault(f => f != null);
    }

    void Touch(Page page, string[] args)
    {
        var target = Find(page, args[0]);
        PointF[] points = [new(float.Parse(args[2], CultureInfo.InvariantCulture), float.Parse(args[3], CultureInfo.InvariantCulture))];
        if (target is not IGraphicsView view)
        {
            Swipe(target, args[1], points[0]);
            return;
        }
        if (((IView)view).Frame.Width <= 0)
            Layout(page, new Rect(0, 0, 412, 915)); // a touched view is on screen: the page gets a phone's size (dp)
        switch (args[1])
        {
            case "start": view.StartInteraction(points); break;
            case "drag": view.DragInteraction(points); break;
            case "end": view.EndInteraction(points, true); break;
            default: throw new HostError("touch: start, drag or end");
        }
    }

    // A drag over a view with swipe recognizers: at its end each recognizer gets the drag's distance and
    // raises Swiped when it passes the threshold in the recognizer's direction, as the platform's swipe handler does.
    PointF swipeStart;

    void Swipe(Element target, string phase, PointF point)
    {
        var view = Tree(target).OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<SwipeGestureRecognizer>().Any())
            ?? throw new HostError($"touch: {target.GetType().Name} is neither a GraphicsView nor swipeable");
        if (phase == "start")
            swipeStart = point;
        else if (phase == "end")
            foreach (var swipe in view.GestureRecognizers.OfType<SwipeGestureRecognizer>().ToList())
            {
                ((ISwipeGestureController)swipe).SendSwipe(view, point.X - swipeStart.X, point.Y - swipeStart.Y);
                ((ISwipeGestureController)swipe).DetectSwipe(view, swipe.Direction);
            }
        else if (phase != "drag")
            throw new HostError("touch: start, drag or end");
    }

    // What the platform's layout pass does: each view gets its frame, each layout arranges its children.
    static void Layout(IView view, Rect frame)
    {
        if (view is Page)
        {
            view.Measure(frame.Width, frame.Height);
            view.Arrange(frame);
        }
        if (view is ICrossPlatformLayout layout)
        {
            layout.CrossPlatformMeasure(frame.Width, frame.Height);
            layout.CrossPlatformArrange(new Rect(Point.Zero, frame.Size));
        }
        foreach (var child in ((IVisualTreeElement)view).GetVisualChildren().OfType<IView>())
            Layout(child, child.Frame);
    }

    // ---- dialogs (the platform's alert, action sheet and prompt), answered by `answer`

    internal Task<bool> Alert(Page page, AlertArguments a)
    {
        var done = new TaskCompletionSource<bool>();
        Open("ALERT", $"{Line(a.Title)}: {Line(a.Message)}", [a.Accept, a.Cancel], false, t => done.SetResult(a.Accept != null && Same(t, a.Accept)));
        return done.Task;
    }

    internal Task<string> Sheet(Page page, ActionSheetArguments a)
    {
        var done = new TaskCompletionSource<string>();
        Open("SHEET", Line(a.Title), [.. a.Buttons ?? [], a.Destruction, a.Cancel], false, done.SetResult);
        return done.Task;
    }

    internal Task<string> Prompt(Page page, PromptArguments a)
    {
        var done = new TaskCompletionSource<string>();
        Open("PROMPT", $"{Line(a.Title)}: {Line(a.Message)}", [a.Accept, a.Cancel], true,
            t => done.SetResult(Same(t, a.Cancel) ? null : Same(t, a.Accept) ? a.InitialValue : t));
        return done.Task;
    }

    void Open(string kind, string text, string[] buttons, bool freeText, Action<string> resolve)
    {
        buttons = buttons.Where(b => b != null).ToArray();
        var dialog = new Dialog($"{kind} {text} [{string.Join(", ", buttons)}]", buttons, freeText, resolve);
        lock (dialogs)
            dialogs.Enqueue(dialog);
        Emit(dialog.Text);
    }

    void Answer(string text)
    {
        if (dialogs.Count == 0)
            throw new HostError("answer: no dialog is open");
        var dialog = dialogs.Peek();
        var button = dialog.Buttons.FirstOrDefault(b => Same(b, text));
        if (button == null && !dialog.FreeText)
            throw new HostError($"answer: \"{text}\" is none of [{string.Join(", ", dialog.Buttons)}]");
        lock (dialogs)
            dialogs.Dequeue();
        dialog.Resolve(button ?? text);
    }

    // ---- helpers

    static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    static string Line(string s) => s?.ReplaceLineEndings(" ");

    static PropertyInfo Prop(Type type, string name) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);

    static object Resolve(object root, string path) =>
        TryResolve(root, path, out var value) ? value : throw new HostError($"no property path {path}");

    // A property path such as SelectedTemplate.NextCommand or Checklists[0].
    static bool TryResolve(object value, string path, out object result)
    {
        result = null;
        foreach (var part in path.Split('.'))
        {
            var m = Regex.Match(part, @"^(\w*)(?:\[(\d+)\])?$");
            if (!m.Success || value == null)
                return false;
            if (m.Groups[1].Value != "")
            {
                var prop = Prop(value.GetType(), m.Groups[1].Value);
                if (prop == null)
                    return false;
                value = prop.GetValue(value);
            }
            if (m.Groups[2].Success)
                value = (value as IEnumerable)?.Cast<object>().ElementAtOrDefault(int.Parse(m.Groups[2].Value));
        }
        result = value;
        return true;
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(string) || type == typeof(object))
            return text;
        if (text == "null")
            return null;
        return TypeDescriptor.GetConverter(Nullable.GetUnderlyingType(type) ?? type).ConvertFromInvariantString(text);
    }

    void Error(Exception e)
    {
        e = e is TargetInvocationException { InnerException: not null } t ? t.InnerException : e;
        if (e is HostError)
        {
            Emit(e.Message);
            return;
        }
        Emit($"ERROR {e.GetType().Name}: {Line(e.Message)}");
        Console.Error.WriteLine(e);
    }

    void Emit(string line)
    {
        lock (lines)
            lines.Add(line);
        Output?.Invoke(line);
        echo?.WriteLine(line);
        echo?.Flush();
    }

    // A command that cannot be done as asked: printed as it is.
    sealed class HostError(string message) : Exception(message);

    // Console output of the app and the package stand-ins (TOAST, PROGRESS ...) becomes output lines.
    sealed class LineWriter(Action<string> emit) : TextWriter
    {
        readonly StringBuilder text = new();
        public override Encoding Encoding => Encoding.UTF8;
        public override void Write(char c) => Write(c.ToString());

        public override void Write(string s)
        {
            lock (text)
            {
                foreach (var c in s ?? "")
                    if (c == '\n') { emit(text.ToString().TrimEnd('\r')); text.Clear(); }
                    else text.Append(c);
            }
        }
    }
}
