/*
 * Registers JSApplicationManagerApp as an application and binds JSApplicationControl to it as its
 * control in the service collection.
 */
using Melnevia.Chat.Base;
using Microsoft.Extensions.DependencyInjection;

namespace Melnevia.Chat.JSApplication.Controls;

public static class IoC
{
    public static void AddJSApplicationWithGui(this IServiceCollection services)
    {
        services.AddApplication<JSApplicationManagerApp>();
        services.AddControl<JSApplicationControl, JSApplicationManagerApp>();
    }
}
