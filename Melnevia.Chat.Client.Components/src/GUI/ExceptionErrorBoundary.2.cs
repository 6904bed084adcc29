/*
 * Subclasses ErrorBoundary only to expose its protected CurrentException publicly.
 */
using Microsoft.AspNetCore.Components.Web;

namespace Melnevia.Chat.Client.Components.GUI;

public class ExceptionErrorBoundary : ErrorBoundary
{
    public new Exception? CurrentException => base.CurrentException;
}
