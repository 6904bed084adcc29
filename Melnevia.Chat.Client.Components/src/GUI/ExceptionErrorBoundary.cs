/*
 * Error boundary that makes the caught exception, which the base class keeps protected, publicly
 * readable.
 */
using Microsoft.AspNetCore.Components.Web;

namespace Melnevia.Chat.Client.Components.GUI;

public class ExceptionErrorBoundary : ErrorBoundary
{
    public ExceptionErrorBoundary()
    {

    }

    public new Exception? CurrentException => base.CurrentException;
}
