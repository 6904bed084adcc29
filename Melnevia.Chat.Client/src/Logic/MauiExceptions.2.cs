#region Using Directives

using System.Runtime.ExceptionServices;

#if WINDOWS
// Name some of these so they don’t clash any of the others.
using AppInstance = Microsoft.Windows.AppLifecycle.AppInstance;
#endif

#endregion Using Directives

namespace Melnevia.Chat.Client.Logic;

public static class MauiExceptions
{
    private static Exception _lastFirstChanceException;

    public static event UnhandledExceptionEventHandler UnhandledException;

    /// <summary>
    /// This runs on first use of the type, for example when subscribing to UnhandledException. It
    /// must happen after the WinUI Application exists, because it hooks Application.Current.
    /// </summary>
    static MauiExceptions()
    {
        // With the second AppDomain handler in HandleWindowsExceptions, each AppDomain unhandled
        // exception reaches subscribers twice.
        AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
        {
            UnhandledException?.Invoke(sender, args);
        };

#if WINDOWS
        HandleWindowsExceptions();
#endif
    }

#if WINDOWS
    static void HandleWindowsExceptions()
    {
        // Only the most recent first-chance exception is kept. Any later exception overwrites it.
        AppDomain.CurrentDomain.FirstChanceException += (_, args) => _lastFirstChanceException = args.Exception;

        Microsoft.UI.Xaml.Application.Current.UnhandledException += (sender, args) =>
        {
            var ex = args.Exception;
            if (ex.StackTrace == null)
            {
                // Microsoft.*.Windows.dll throws a Xaml exception with no stack trace
                // so we catch its internal first chance one with stacktrace
                ex = _lastFirstChanceException;
            }

            // IsTerminating is always reported as true, including for XAML exceptions.
            UnhandledException?.Invoke(sender,
                new System.UnhandledExceptionEventArgs(ex, true));
        };

        AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
        {
            UnhandledException?.Invoke(sender, new System.UnhandledExceptionEventArgs(e.ExceptionObject, true));
        };
    }
#endif
}
