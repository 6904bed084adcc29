/*
 * Registers WorkflowApp as a chat application and its TranslationsWorkflow translations in the
 * service collection, returning the collection for chaining.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Workflow.Model;

namespace Workflow.Client;

public static class IoC
{
    public static IServiceCollection AddWorkflow(this IServiceCollection services)
    {
        Melnevia.Chat.Base.IoC.AddApplication<WorkflowApp>(services);
        TranslationsIoC.AddTranslations<TranslationsWorkflow>(services);

        return services;
    }
}
