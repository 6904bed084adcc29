/*
 * Static extension helpers that register the chat client's services and logging on an
 * IServiceCollection. AddMelneviaMobileClient chains ACL tables, client logic, cryptography,
 * client state and AddMelneviaMobileUI, then adds the auto-start and argument-creator singletons.
 * The public static fields act as shared settings that registration code reads, so they must be
 * set before the call or resolution that reads them.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base.ACL;
using Melnevia.Chat.Client.Components;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.JSCommon;
using Melnevia.Chat.Logging;
using System.Reflection;

namespace Melnevia.Chat.Client.Shared
{
    public static class MainHelpers
    {
        /// <summary>
        /// The options delegate reads this lazily, so a change made before GoogleSignInOptions is
        /// first resolved still takes effect.
        /// </summary>
        public static string googleClientId = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";

        /// <summary>
        /// ConfigureLogger reads this only once, while EnableLogging runs, so set it before that
        /// call.
        /// </summary>
        public static bool traceLoglevel = false;
        public static bool UseWebSocket = true;
        public static int Port = 443;
        public static string Url = "mqtt.messaging.example";

        public static void MelneviaInitilize(this IServiceCollection services)
        {
            // This delegate runs when the options are first resolved, not at registration.
            services.Configure<GoogleSignInOptions>(options =>
            {
                options.ClientId = googleClientId;
                options.ExternalRedirectUri = "https://app.messaging.example/google-callback";
            });
        }

        public static void EnableLogging(this IServiceCollection services)
        {
            // AddLogging invokes ConfigureLogger right away, during this call.
            services.AddLogging(ConfigureLogger);
        }

        private static void ConfigureLogger(ILoggingBuilder builder)
        {
            builder.AddMqLogger();
            builder.AddFileLogger(LogFilePathHelper.GetLogFilePath());
            if (traceLoglevel)
            {
                builder.SetMinimumLevel(LogLevel.Debug);
                // With trace on, everything from Debug up is logged, but these three renderer and
                // web-view categories only log at Error and above.
                builder.AddFilter("Microsoft.AspNetCore.Components.RenderTree.Renderer", LogLevel.Error);
                builder.AddFilter("Microsoft.AspNetCore.Components.WebAssembly.Rendering.WebAssemblyRenderer", LogLevel.Error);
                builder.AddFilter("Microsoft.AspNetCore.Components.WebView.Maui.BlazorWebViewHandler", LogLevel.Error);
            }
            else
            {
                builder.SetMinimumLevel(LogLevel.Information);
            }
        }

        public static bool TraceAndDebug()
        {
            return false;
        }

        public static IServiceCollection AddMelneviaMobileClient(this IServiceCollection services)
        {
            services.RegisterACLTables();
            services.AddMelneviaClientLogic();

            services.AddCryptoGraphy();
            services.AddClientStateForMobileAndDesktop();
            services.AddMelneviaMobileUI();
            services.AddSingleton<IAutoStart, AutoStart>();
            services.AddSingleton<IPocoCreator, ArgumentCreator>();

            return services;
        }

        public static IServiceCollection AddMelneviaMobileUI(this IServiceCollection services, Type? componentType = null)
        {
            services.AddClientSharedComponenets();
            services.AddClientControls();
            // The factory captures componentType and builds PageManager on first resolution from
            // the assembly holding MainLayout plus an empty assembly list.
            services.AddSingleton<PageManager>(provider =>
            {
                return new PageManager(typeof(MainLayout).Assembly, new List<Assembly>(), componentType);
            });
            return services;
        }


    }
}
