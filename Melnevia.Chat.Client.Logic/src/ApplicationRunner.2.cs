/*
 * Runs named actions of installed apps. Each RunAction overload finds the app through
 * IApplicationManager: by the action description's application ID, by type, or by name. It then
 * builds a fresh context through IContextProvider, passing itself and the client, and dispatches
 * on whether the app takes a fat or a thin client context. The generic-result overload converts
 * the raw payload to TResult by serializing it and deserializing it again.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Common;

namespace Melnevia.Chat.Client.Logic;

public class ApplicationRunner : IApplicationRunner
{
    private readonly IContextProvider _fatContextProvider;
    private readonly IClient _client;
    private readonly IApplicationManager applicationManager;


    public async Task<IPayload?> RunAction(
        ApplicationActionDescription a,IPayload? data)
    {
        var app = applicationManager.GetApplication(a.ApplicationId);
        // GetApplication(string) already throws for an unknown ID, so the throw below is reached
        // only if the manager returns null.
        if (app != null)
        {
            var dataResult = await RunContextTypeAgnostic(app, a.Name, data);
            return dataResult;
        }

        throw new MelneviaException("App not found");
    }

    private async Task<IPayload?> RunContextTypeAgnostic(IApp app, string name, IPayload? data)
    {
        
        // A new context is built on every call. The fat check comes first, so an app implementing
        // both interfaces runs with the fat context. The casts throw if the provider returned the
        // other kind of context.
        IContext ctx  = GetContext(app);
        if (app is IApp<IFatClientContext> fatApp)
            return await fatApp.Run(name, (IFatClientContext)ctx, data);
        if (app is IApp<IThinClientContext> thinApp)
            return await thinApp.Run(name, (IThinClientContext)ctx, data);

        throw new NotImplementedException("Not supported app type");
    }

    public async Task<IPayload?> RunAction<TAap>(string actionName, IPayload? data) where TAap : IApp
    {
        var app = await applicationManager.GetApplication<TAap>();
        if (app == null)
        {
            throw new MelneviaException($"Requested application: {typeof(TAap).Name} not found."); 
        }

        var dataResult = await RunContextTypeAgnostic(app, actionName, data);
        return dataResult;
    }

    public async Task<IPayload?> RunAction(string applicationName, string actionName, IPayload? argument)
    {
        var app = applicationManager.GetApplicationByName(applicationName);
        return await RunContextTypeAgnostic(app, actionName, argument);
    }

    public async Task<TResult?> RunAction<TResult>(string applicationName, string actionName, IPayload? argument) where TResult : class, IPayload
    {
        var data = await RunAction(applicationName, actionName, argument);
        // The round trip turns any payload into TResult even when its concrete type differs; a
        // null result stays null.
        var serialized = data is null ? null : SerializationHelper.Serialize(data);
        var deserialized = serialized is null ? null : SerializationHelper.Deserialize<TResult>(serialized);
        return deserialized;
    }

    public async Task<IContext> GetContext<T>() where T : IApp
    {
        var app = await applicationManager.GetApplication<T>();

        if (app == null)
        {
            throw new MelneviaException($"Requested application: {typeof(T).Name} not found.");
        }

        return GetContext(app);
    }

    public IContext GetContext(IApp melneviaClientApp)
    {
        // Passing this lets the context run actions of other apps through the same runner.
        return _fatContextProvider.GetContext(melneviaClientApp, this, _client);
    }

    public ApplicationRunner(IContextProvider fatContextProvider,
        IApplicationManager applicationManager, IClient client)
    {
        _fatContextProvider = fatContextProvider;
        _client = client;
        this.applicationManager = applicationManager;
    }
}
