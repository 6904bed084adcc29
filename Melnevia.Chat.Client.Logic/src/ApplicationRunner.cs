/*
 * Runs app actions. An app is found through the application manager by id, type or name, and the
 * context provider builds a context for it. The Run call is then dispatched by whether the app
 * takes a fat or a thin client context. The typed RunAction overload converts the returned payload
 * into the requested result type.
 */
using Melnevia.Chat.Abstraction;
using System;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Common;

namespace Melnevia.Chat.Client.Logic
{
    public class ApplicationRunner : IApplicationRunner
    {
        private IContextProvider _fatContextProvider;
        private readonly IClient _client;
        private readonly IApplicationManager applicationManager;

        public ApplicationRunner(IContextProvider fatContextProvider, IApplicationManager applicationManager, IClient client )
        {
            _fatContextProvider = fatContextProvider;
            _client = client;
            this.applicationManager = applicationManager;
        }

        /// <summary>
        /// The fat interface is tested first, so an app implementing both receives a fat context.
        /// The context is cast directly, so a provider returning a context without the matching
        /// interface throws InvalidCastException.
        /// </summary>
        private async Task<IPayload> RunContextTypeAgnostic(IApp app, string name, IPayload data)
        {
            var context = GetContext(app);

            if (app is IApp<IFatClientContext>)
                return await ((IApp<IFatClientContext>)app).Run(name, (IFatClientContext) context, data);
            
            if (app is IApp<IThinClientContext>)
                return await ((IApp<IThinClientContext>)app).Run(name, (IThinClientContext) context, data);

            throw new NotImplementedException("Not supported app type");
        }

        public async Task<IContext> GetContext<T>() where T : IApp
        {
            var app = await applicationManager.GetApplication<T>();

            // The generic lookup returns null instead of throwing, so the missing case is turned
            // into a MelneviaException here.
            if (app == null)
                throw new MelneviaException($"Requested application: {typeof(T).Name} not found.");

            return GetContext(app);
        }

        public IContext GetContext(IApp melneviaClientApp)
        {
            // Passes this runner and the client to the provider; with FatContextProvider each call
            // produces a new context.
            return _fatContextProvider.GetContext(melneviaClientApp, this, _client);
        }

        public async Task<IPayload> RunAction(ApplicationActionDescription a, IPayload data)
        {
            // An unknown ApplicationId already throws MelneviaException inside GetApplication,
            // before the null check is reached.
            var app = applicationManager.GetApplication(a.ApplicationId);

            if(app != null)
            {
                return await RunContextTypeAgnostic(app,a.Name,data);
            }

            throw new MelneviaException("App not found");
        }

        public async Task<IPayload> RunAction<TAap>(string actionName, IPayload data) where TAap : IApp
        {
            var app = await applicationManager.GetApplication<TAap>();

            if (app == null)
                throw new MelneviaException($"Requested application: {typeof(TAap).Name} not found.");

            return await RunContextTypeAgnostic(app, actionName, data);
        }

        public async Task<IPayload> RunAction(string applicationName, string actionName, IPayload argument)
        {
            // Throws MelneviaException when no installed app has this name.
            var app = applicationManager.GetApplicationByName(applicationName);
            
            return await RunContextTypeAgnostic(app, actionName, argument);
        }
        
        public async Task<TResult> RunAction<TResult>(string applicationName, string actionName, IPayload argument)
            where TResult : class, IPayload
        {
            // The payload is not cast: it is serialized and deserialized as TResult, so the result
            // is a new object built from its serialized form. A null payload gives null.
            var payload = await RunAction(applicationName, actionName, argument);
            var resultStr = payload == null ? null : SerializationHelper.Serialize(payload);
            var result = resultStr == null ? null : SerializationHelper.Deserialize<TResult>(resultStr);
            return result;
        }
    }
}
