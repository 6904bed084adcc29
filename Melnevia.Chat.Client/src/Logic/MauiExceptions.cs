/*
 * Funnels unhandled exceptions from the AppDomain and the WinUI application into one static
 * UnhandledException event. The static constructor attaches the handlers when the class is first
 * used, so Application.Current must exist by then.
 */
using Microsoft.UI.Xaml;
using UnhandledExceptionEventArgs = System.UnhandledExceptionEventArgs;

namespace Melnevia.Chat.Client.Logic;

public static class MauiExceptions
{
    static Exception? _lastFirstChanceException;

    public static event System.UnhandledExceptionEventHandler? UnhandledException;

    static MauiExceptions()
    {
        AppDomain.CurrentDomain.UnhandledException += (sender, args) => UnhandledException?.Invoke(sender, args);

        HandleWindowsExceptions();
    }

    static void HandleWindowsExceptions()
    {
        // Remembering the last first-chance exception gives the WinUI handler a substitute when
        // its exception has no stack trace.
        AppDomain.CurrentDomain.FirstChanceException += (_, args) => { _lastFirstChanceException = args.Exception; };

        Microsoft.UI.Xaml.Application.Current.UnhandledException += (sender, args) =>
        {
            var exception = args.Exception;
            if (exception.StackTrace == null)
            {
                exception = _lastFirstChanceException;
            }

            // If neither exception is available, a generic one is reported; the event always marks
            // it as terminating.
            UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(exception ?? new Exception("Unknown exception"), true));
        };

        AppDomain.CurrentDomain.UnhandledException += (sender, e) => UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(e.ExceptionObject, true));
    }
}
