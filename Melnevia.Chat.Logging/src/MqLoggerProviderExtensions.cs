/*
 * Sends log messages as LoggerPayload objects over a message transport kept in a static field of
 * MqLoggerProvider, shared by every provider and logger. InitClient or InitServer must set that
 * transport; loggers created earlier still work, because they read the field on each Log call.
 * Each payload carries the level, the text and metadata with the joined scope texts, the machine
 * name, the short category and the exception text. Sending runs on a thread-pool task, so Log
 * returns before delivery. Scopes live per async flow in copy-on-write lists, so parallel flows
 * keep their own scopes.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Logging;

public class LoggerPayload : BasePayload
{
    public string LogLevel { get; set; } = string.Empty;

    public string Text { get; set; } = string.Empty;
    
    public Dictionary<string, string> MetaData { get; set; } = new();
}

public class MqLogger : ILogger
{
    private string category;
    private MqLoggerProvider mqLoggerProvider;
    /// <summary>
    /// AsyncLocal lets child tasks see the scopes of the flow that started them, while a scope set
    /// in a child does not leak back to the parent.
    /// </summary>
    private readonly AsyncLocal<List<string?>> _scopes = new();

    public MqLogger(MqLoggerProvider mqLoggerProvider, string categoryName)
    {
        category = categoryName;
        this.mqLoggerProvider = mqLoggerProvider;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        try
        {
            string message = formatter(state, exception);
            // With no transport set or no connection, the message is dropped without notice.
            if (_transport != null && _transport.IsConnected)
            {
                // The scopes are joined before the task starts, so the payload reflects the scopes
                // active at call time; scopes "A" then "B" give "A,B".
                string scopes = string.Join(",", _scopes.Value ?? new List<string?>());
                // The task is not awaited, so Log returns before the send finishes.
                Task.Run(async () =>await _transport.Log(new LoggerPayload()
                {
                    LogLevel = logLevel.ToString(),
                    Text = message,
                    MetaData = new()
                    {
                        {"Scopes",  scopes},
                        {"Hostname", Environment.MachineName},
                        {"Category", category},
                        {"Exception", exception?.ToString() ?? ""}
                    }
                }));
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Logger exception {0}", ex);
        }
    }

    /// <summary>
    /// Read on every call, so a transport assigned after this logger was created is still used.
    /// </summary>
    private ITransport _transport
    {
        get
        {
            return MqLoggerProvider._transport;
        }
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return true;
    }

    public IDisposable BeginScope<TState>(TState state)
    {
        string? s = state.ToString();
        List<string?>? previous = _scopes.Value;
        // Copying instead of mutating keeps lists seen by other flows and held by disposers
        // unchanged: with ["A"] active, BeginScope("B") sets ["A","B"] and its disposer restores
        // ["A"].
        List<string?> current = previous == null ? new List<string?>() : new List<string?>(previous);
        current.Add(s);
        _scopes.Value = current;
        return new ScopeDisposer(_scopes, previous);
    }

    private class ScopeDisposer : IDisposable
    {
        private readonly List<string?>? _previous;
        private readonly AsyncLocal<List<string?>> _scopes;

        public ScopeDisposer(AsyncLocal<List<string?>> scopes, List<string?>? previous)
        {
            _scopes = scopes;
            _previous = previous;
        }

        public void Dispose()
        {
            // Restores the scope list that was current when this scope began.
            _scopes.Value = _previous!;
        }
    }
}

public class MqLoggerProvider : ILoggerProvider
{
    public static ITransport _transport;

    public MqLoggerProvider()
    {

    }

    public void Dispose()
    {
        // Clears the shared static transport, which stops sending for all MqLoggers, including
        // those from other provider instances.
        _transport = null;
    }

    public static void InitClient(IServiceProvider applicationServices)
    {
        // GetService returns null when no IClientTransport is registered, leaving loggers silent;
        // no connection is made here.
        _transport = applicationServices.GetService<IClientTransport>();
    }

    public static void InitServer(IServiceProvider applicationServices)
    {
        _transport = applicationServices.GetRequiredService<IServerTransport>();
        // Blocks until the server transport is connected; GetRequiredService above throws if
        // IServerTransport is not registered.
        _transport.Connect().Wait();
    }

    public ILogger CreateLogger(string categoryName)
    {
        // Keeps only the last segment: "Melnevia.Chat.Hub" becomes "Hub". A name whose only dot is
        // at index 0 stays whole.
        int dotIndex = categoryName.LastIndexOf('.');
        // A trailing dot yields an empty category: "Hub." has its last dot at index 3, so
        // Substring(4) returns "".
        if (dotIndex > 0)
        {
            categoryName = categoryName.Substring(dotIndex + 1);
        }

        // Only a console warning; the logger is still returned and drops messages until a
        // transport is set.
        if (_transport == null)
        {
            Console.WriteLine("Mq Logger not initialized in " + categoryName);
        }

        return new MqLogger(this, categoryName);
    }
}

public static class MqLoggerProviderExtensions
{
    public static ILoggingBuilder AddMqLogger(this ILoggingBuilder builder)
    {
        builder.Services.AddSingleton<ILoggerProvider, MqLoggerProvider>();

        return builder;
    }

    public static ILoggingBuilder AddMongoLogger(this ILoggingBuilder builder)
    {
        // Resolving this provider needs an IRepository in the container, which is passed to its
        // constructor.
        builder.Services.AddSingleton<ILoggerProvider, MongoLoggerProvider>();

        return builder;
    }

    /// <summary>
    /// Sets the client transport from the built service provider; loggers send nothing before this
    /// or InitServer runs.
    /// </summary>
    public static void ConfigureMqttLogger(this IServiceProvider services)
    {
        MqLoggerProvider.InitClient(services);
    }

    public static IServiceCollection IntroduceTypes(this IServiceCollection services)
    {
        new LoggerPayload();

        return services;
    }
}
