/*
 * Extension methods on IServiceCollection register the client's Google sign-in options, logging
 * and the mobile service set, configured through mutable static fields. MelneviaInitilize copies
 * googleClientId into GoogleSignInOptions only when the options are first built, so changing the
 * field before then still takes effect. EnableLogging hands ConfigureLogger to AddLogging, which
 * runs it at once, so traceLoglevel must be set before that call. AddMelneviaMobileClient chains
 * the logic, cryptography, state and control registrations, then calls AddMelneviaMobileUI, which
 * supplies the PageManager singleton.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base.ACL;
using Melnevia.Chat.Client.Components;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Controls;
using Melnevia.Chat.Logging;
using SignIn.Model;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Melnevia.Chat.Client.Shared
{
	public static class MainHelpers
	{
		public static string googleClientId = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
		public static bool traceLoglevel = true;
		public static bool UseWebSocket = true;
		public static bool UseTls = true;
		public static int  Port = 443;
		public static string Url = "mqtt.test.example";

		public static void MelneviaInitilize(this IServiceCollection services)
		{
			services.Configure<GoogleSignInOptions>(options =>
			{
				
				options.ClientId = googleClientId;
				options.ExternalRedirectUri = "https://app.example/google-callback";
			});
		}

		public static void EnableLogging(this IServiceCollection services)
		{
			services.AddLogging(ConfigureLogger);
		}

		static void ConfigureLogger(ILoggingBuilder builder)
		{
			builder.AddMqLogger();
			builder.AddFileLogger(LogFilePathHelper.GetLogFilePath());

			// With trace on, Debug and above pass, but the three rendering and WebView categories
			// are capped at Error, so only their errors reach the MQ and file loggers.
			if (traceLoglevel)
			{
				builder.SetMinimumLevel(LogLevel.Debug);
				builder.AddFilter("Microsoft.AspNetCore.Components.RenderTree.Renderer", LogLevel.Error);
				builder.AddFilter("Microsoft.AspNetCore.Components.WebAssembly.Rendering.WebAssemblyRenderer", LogLevel.Error);
				builder.AddFilter("Microsoft.AspNetCore.Components.WebView.Maui.BlazorWebViewHandler", LogLevel.Error);
			}
			else
				builder.SetMinimumLevel(LogLevel.Information);
		}

		/// <summary>
		/// Returns true on every call and does not read traceLoglevel.
		/// </summary>
		public static bool TraceAndDebug()
		{
			bool i = false;
			i = true;
			return i;
		}

		/// <summary>
		/// Registers the full mobile client set, including the UI from AddMelneviaMobileUI.
		/// </summary>
		public static IServiceCollection AddMelneviaMobileClient(this IServiceCollection services)
		{
			services.RegisterACLTables();
			services.AddMelneviaClientLogic();
			services.AddCryptoGraphy();
			services.AddClientStateForMobileAndDesktop();
			services.AddControls();
			services.AddMelneviaMobileUI();
			
			services.AddSingleton<IAutoStart, AutoStart>();
			services.AddSingleton<IPocoCreator, JSCommon.ArgumentCreator>();
			return services;
		}

		/// <summary>
		/// componentType defaults to null and goes straight to PageManager, along with the assembly
		/// holding MainLayout and an empty list of extra assemblies.
		/// </summary>
		public static IServiceCollection AddMelneviaMobileUI( this IServiceCollection services , Type? componentType = null)
		{
			services.AddClientSharedComponenets();
			services.AddClientControls();
			services.AddSingleton(provider =>
			{
				// The factory runs on first resolve, so componentType is captured from this call;
				// a later AddMelneviaMobileUI call with another type registers a second
				// PageManager, and a single resolve returns the last one registered.
				var pageManager = new PageManager(typeof(MainLayout).Assembly, new List<Assembly>(), componentType);
				return pageManager;
			});
			
			return services;
		}
	}
}
