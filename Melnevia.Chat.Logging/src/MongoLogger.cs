/*
 * Stores log messages as Log entities through an IRepository and blocks until each insert
 * finishes. The provider gives every category a logger over the same repository. Any failure in
 * formatting or inserting is caught and written to the console, so Log does not throw to its
 * caller. BeginScope records the state text in a per-logger list under a lock, and the returned
 * disposer removes it again.
 */
using Microsoft.Extensions.Logging;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Server;

namespace Melnevia.Chat.Logging;

public class Log : Melnevia.Chat.Abstraction.Base.BaseEntity
{
    public string Level { get; set; } = string.Empty;

    public string Text { get; set; } = string.Empty;
}

public class MongoLogger : ILogger
{
    private readonly IRepository _repository;
    private readonly List<string> _scopes = new();

    public MongoLogger(IRepository repository)
    {
        _repository = repository;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        try
        {
            string? message = formatter(state, exception);
            // Wait() blocks the calling thread until the insert completes; a failed insert
            // surfaces here as an AggregateException and is caught below.
            _repository.Insert<Log>(new Log { Level = logLevel.ToString(), Text = message }).Wait();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Logger exception {0}", ex);
        }
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        // Every level is reported as enabled, including None.
        return true;
    }

    public IDisposable BeginScope<TState>(TState state)
    {
        string? s = state.ToString();
        lock (_scopes)
        {
            _scopes.Add(s);
        }
        return new ScopeDisposer(_scopes, s);
    }

    private class ScopeDisposer : IDisposable
    {
        private readonly string? _scope;
        private readonly List<string?> _scopes;

        public ScopeDisposer(List<string?> scopes, string? scope)
        {
            _scopes = scopes;
            _scope = scope;
        }

        public void Dispose()
        {
            lock (_scopes)
            {
                // List.Remove deletes the first equal entry, so with two scopes of the same text
                // the earlier one is removed first.
                _scopes.Remove(_scope);
            }
        }
    }
}

public class MongoLoggerProvider : ILoggerProvider
{
    private readonly IRepository _repository;

    public MongoLoggerProvider(IRepository repository)
    {
        _repository = repository;
    }

    public static void InitServer(IServiceProvider applicationServices)
    {
    }

    public void Dispose()
    {
    }

    public ILogger CreateLogger(string categoryName)
    {
        // The category name is not passed on; all loggers from this provider behave the same.
        return new MongoLogger(_repository);
    }
}
