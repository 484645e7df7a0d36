#if ANDROID
using Android.Runtime;
#endif

namespace EvriLia.Maui.Helpers;

public static class GlobalExceptionHandler
{
    /// <summary>
    /// A single event fed from four sources. Its ExceptionObject may be a managed exception or a
    /// Java Throwable.
    /// </summary>
    public static event UnhandledExceptionEventHandler UnhandledException;

    /// <summary>
    /// The hooks are installed only when this type is first touched, for example by subscribing to
    /// the event.
    /// </summary>
    static GlobalExceptionHandler()
    {
        AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
        {
            UnhandledException?.Invoke(sender, args);
        };

#if ANDROID
        // Assigning the handler replaces Java's default handler, so that handler no longer runs.
        Java.Lang.Thread.DefaultUncaughtExceptionHandler = new CustomUncaughtExceptionHandler((e) =>
        {
            UnhandledException?.Invoke(null, new UnhandledExceptionEventArgs(e, true));
        });
#endif

        //Background thread
        TaskScheduler.UnobservedTaskException += (sender, args) =>
        {
            // Events with a null sender are dropped. IsTerminating is false because unobserved
            // task exceptions do not end the process.
            if (sender is not null)
                UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(args.Exception, false));
        };

#if ANDROID
        //UI thread
        AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
        {
            // Marking the exception handled keeps the runtime from tearing down the app, even when
            // the event has no subscriber.
            args.Handled = true;
            if (UnhandledException is not null)
            {
                UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(args.Exception, true));
            }                
        };
#endif
    }
}

#if ANDROID
public class CustomUncaughtExceptionHandler : Java.Lang.Object, Java.Lang.Thread.IUncaughtExceptionHandler
{
    private readonly Action<Java.Lang.Throwable> _callback;
    public CustomUncaughtExceptionHandler(Action<Java.Lang.Throwable> callback)
    {
        _callback = callback;
    }

    public void UncaughtException(Java.Lang.Thread t, Java.Lang.Throwable e)
    {
        _callback(e);
    }
}
#endif
