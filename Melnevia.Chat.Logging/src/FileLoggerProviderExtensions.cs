#nullable enable

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Melnevia.Chat.Logging;

public static class FileLoggerProviderExtensions
{
    /// <summary>
    /// Добавляет файловый логгер и указывает путь к файлу лога.
    /// </summary>
    /// <param name="builder">ILoggingBuilder.</param>
    /// <param name="logFilePath">Путь до файла лога, например "logs/app.log".</param>
    /// <returns>ILoggingBuilder.</returns>
    public static ILoggingBuilder AddFileLogger(this ILoggingBuilder builder, string logFilePath)
    {
        // The container runs this factory only when providers are first resolved, so a blank path
        // throws then rather than here.
        builder.Services.AddSingleton<ILoggerProvider>(services => new FileLoggerProvider(logFilePath));

        return builder;
    }
}
