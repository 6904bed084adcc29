/*
 * Registers WorkflowApp as an application and TranslationsWorkflow as its translation set on the
 * given service collection, and returns the same collection so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Base;
using Workflow.Model;
using Melnevia.Chat.Base.I18N;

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
