/*
 * Appends log records to a single text file, one formatted record per message. The provider checks
 * the path and creates its directory once, then hands each category a logger that shares that
 * path. All loggers share one static lock, so appends within the process happen one at a time. The
 * file is opened and closed on every write, so the provider holds nothing to release. Scopes are
 * accepted but ignored through a shared no-op disposable.
 */
using System;
using System.IO;

using Microsoft.Extensions.Logging;

namespace Melnevia.Chat.Logging;

public class FileLoggerProvider : ILoggerProvider
{
    private readonly string _logFilePath;

    public FileLoggerProvider(string logFilePath)
    {
        // Paths made only of whitespace are rejected too, not just null or empty ones.
        if (string.IsNullOrWhiteSpace(logFilePath))
        {
            throw new ArgumentException("Log file path cannot be null or empty.", nameof(logFilePath));
        }

        _logFilePath = logFilePath;

        // Создаём директорию для файла, если не существует
        string dirPath = Path.GetDirectoryName(_logFilePath)!;
        // For a bare name such as "app.log" the directory part is empty, so nothing is created and
        // the file lands in the working directory; for "logs/app.log" the "logs" folder is
        // created.
        if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
    }

    public ILogger CreateLogger(string categoryName)
    {
        return new FileLogger(_logFilePath, categoryName);
    }

    public void Dispose()
    {
        // Не нужно освобождать ресурсы, т.к. логгер открывает и закрывает файл при каждом сообщении
    }
}

/// <summary>
/// Простой файловый логгер.
/// </summary>
internal class FileLogger : ILogger
{
    private readonly string _logFilePath;
    private readonly string _categoryName;
    /// <summary>
    /// Static, so one lock is shared by every FileLogger instance, even those writing to different
    /// paths.
    /// </summary>
    private static readonly object _sync = new();

    public FileLogger(string logFilePath, string categoryName)
    {
        _logFilePath = logFilePath;
        _categoryName = categoryName;
    }

    IDisposable ILogger.BeginScope<TState>(TState state)
    {
       return NullDisposable.Instance;
    }

    /// <inheritdoc />
    public bool IsEnabled(LogLevel logLevel)
    {
        // Every level except None passes; this logger applies no minimum-level filter of its own.
        return logLevel != LogLevel.None; // Пишем все
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        if (!IsEnabled(logLevel))
        {
            return;
        }

        if (formatter == null)
        {
            return;
        }

        string message = formatter(state, exception);

        // A record is dropped only when the message is empty and there is no exception, so an
        // exception with an empty message is still written.
        if (string.IsNullOrEmpty(message) && exception == null)
        {
            return;
        }

        // A record holds the local time with milliseconds and offset-free format, the level name
        // in brackets, the category, a dash and the message, as in "[Warning] SomeCategory -
        // text".
        string logRecord = $"{DateTimeOffset.Now:yyyy-MM-dd HH:mm:ss.fff} [{logLevel}] {_categoryName} - {message}";
        if (exception != null)
        {
            // Exception.ToString() includes the type, message and stack trace, so the record
            // continues over several lines.
            logRecord += Environment.NewLine + exception;
        }

        // Чтобы избежать конкурентного доступа к файлу, блокируем
        lock (_sync)
        {
            // AppendAllText creates the file if it is missing. The lock only orders writers inside
            // this process.
            File.AppendAllText(_logFilePath, logRecord + Environment.NewLine);
        }
    }
}

/// <summary>
/// Простой NullDisposable, используем для BeginScope.
/// </summary>
internal sealed class NullDisposable : IDisposable
{
   private NullDisposable() { }

   public void Dispose() { }

   public static NullDisposable Instance { get; } = new();
}
