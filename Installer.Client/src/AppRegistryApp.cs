/*
 * Registers the client actions for application registration and builds the payloads for the two
 * registration screens. The forwarding handlers pass each request to the server through
 * ctx.Client.Request, and most of them call ThrowIfError on the reply. ShowRegisteredApps combines
 * the server's list of registered apps with the installed applications, which it gets from another
 * app's action. ToggleUtility and IsUtility share one instance flag. OnInit must run before any
 * action can be dispatched.
 */
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Installer.Model;
using Melnevia.Chat.Abstraction.Base;
using System.Linq;

namespace Installer.Client;

/// <summary>
/// Client-side application definition for <c>AppRegistry</c> — the application
/// that lets Root administrators review and approve application registration requests.
/// </summary>
/// <remarks>
/// <see cref="ListRegistrationRequests"/> and <see cref="ShowRegistrationRequests"/>
/// require the caller to belong to the <c>Root</c> group.
/// </remarks>
public class AppRegistryApp : BaseFatClientApp
{
    /// <summary>
    /// Starts true, so the app reports itself as a utility until ToggleUtility flips it; the value
    /// lives on this instance only.
    /// </summary>
    private bool utility = true;

    public AppRegistryApp()
        : base(new StaticTranslator(Model.I18N.set))
    {
    }

    /// <inheritdoc />
    protected override Task OnInit()
    {
        AddAction<RegisterAppRequest, RegisterAppResponse>(RequestRegistration);
        AddAction<ConfirmAppRegistrationRequest, ConfirmAppRegistrationResponse>(ConfirmRegistration);
        // The ACL is applied both here and on ShowRegistrationRequests, because that action
        // fetches the same listing from the server.
        AddAction<ListRegistrationRequestsRequest, ListRegistrationRequestsResponse>(ListRegistrationRequests)
            .WithACL(ACL.RooGroup());

        AddAction<GetWebAppsRequest, GetWebAppsResponse>(GetWebApps)
            .AsUtility();

        AddAction<UpdateAppSettingsRequest, UpdateAppSettingsResponse>(UpdateAppSettings);

        // The toggle takes no real input and answers with an empty BasePayload.
        AddAction<BasePayload, BasePayload>(ToggleUtility);


        AddAction<ShowRegisteredAppsRequest>(ShowRegisteredApps);
        AddAction<ShowRegistrationRequestsRequest>(ShowRegistrationRequests)
            .WithACL(ACL.RooGroup());
        AddAction<InstallApplicationsRequest> (GetWebAppsForInstall)
            .AsUtility();
        return Task.CompletedTask;
    }

    /// <summary>Toggles whether this application is shown as a utility.</summary>
    public async Task<BasePayload> ToggleUtility(IFatClientContext context, BasePayload argument)
    {
        // Each call inverts the flag, so two calls restore the previous value.
        utility = !utility;
        return new BasePayload();
    }


    /// <inheritdoc />
    public override bool IsUtility => utility;

    public override string SVGIcon => "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 24 24\" fill=\"currentColor\"><path d=\"M12 2L1 7v2h22V7L12 2zm0 2.18L19.53 7H4.47L12 4.18zM4 10v10h16V10H4zm2 2h2v6H6v-6zm4 0h2v6h-2v-6z\"/></svg>";

    /// <summary>
    /// Forwards a registration request and returns its result, throwing if it reports an error.
    /// </summary>
    public async Task<RegisterAppResponse> RequestRegistration(IFatClientContext ctx, RegisterAppRequest request)
    {
        RegisterAppResponse response = await ctx.Client.Request<RegisterAppResponse>(request);
        response.ThrowIfError();
        return response;
    }

    /// <summary>Forwards a registration confirmation, throwing if it reports an error.</summary>
    public async Task<ConfirmAppRegistrationResponse> ConfirmRegistration(IFatClientContext ctx, ConfirmAppRegistrationRequest request)
    {
        ConfirmAppRegistrationResponse response = await ctx.Client.Request<ConfirmAppRegistrationResponse>(request);
        response.ThrowIfError();
        return response;
    }

    /// <summary>
    /// Forwards the (ACL-protected) listing request.
    /// </summary>
    public async Task<ListRegistrationRequestsResponse> ListRegistrationRequests(IFatClientContext ctx, ListRegistrationRequestsRequest request)
    {
        // Unlike the other forwarding handlers, this one returns the reply without ThrowIfError,
        // so an error response reaches the caller unchanged.
        return await ctx.Client.Request<ListRegistrationRequestsResponse>(request);
    }


    public async Task<GetWebAppsResponse> GetWebApps(IFatClientContext ctx, GetWebAppsRequest request)
    {
        GetWebAppsResponse response = await ctx.Client.Request<GetWebAppsResponse>(request);
        response.ThrowIfError();
        return response;
    }
    /// <summary>Builds an installation request from the current web applications.</summary>
    public async Task<InstallApplicationsRequest> GetWebAppsForInstall (IFatClientContext ctx)
    {
        // Going through GetWebApps means a server error throws here rather than producing an empty
        // install request.
        GetWebAppsResponse response = await GetWebApps(ctx, new GetWebAppsRequest());

        // A missing D becomes an empty InstalledApplications, so the install request always
        // carries a collection.
        return new InstallApplicationsRequest(response.D ?? new InstalledApplications());
    }

    /// <summary>Forwards web application settings updates, throwing if they report an error.</summary>
    public async Task<UpdateAppSettingsResponse> UpdateAppSettings(IFatClientContext ctx, UpdateAppSettingsRequest request)
    {
        UpdateAppSettingsResponse response = await ctx.Client.Request<UpdateAppSettingsResponse>(request);
        response.ThrowIfError();
        return response;
    }


    public async Task<ShowRegisteredAppsRequest> ShowRegisteredApps(IFatClientContext ctx)
    {
        var response = await ctx.Client.Request<ListRegisteredAppsResponse>(new ListRegisteredAppsRequest());
        // Runs GetInstalledApplications on InstallerApp by name. The cast throws if ctx is not an
        // IThinClientContext, and a result of any other type becomes null through the as cast.
        var appsResult = (await ((IThinClientContext)ctx).RunAction("Installer.Client.InstallerApp", "GetInstalledApplications", null)) as InstalledApplicationsResult;
 
        
        InstalledApplications apps = appsResult?.D ?? new InstalledApplications();

        // Collects the registration ids of installed RegisteredApp entries and skips blank ids.
        // For example, entries with ids "a", " " and null yield ["a"].
        var installedRegistrations = apps.Applications
            .Where(a => a.Type == InstallationReference.TypeEnum.RegisteredApp)
            .Select(a => a.RegistrationId)
            .Where(id => !string.IsNullOrWhiteSpace(id))
            .ToList();

        

        // A null response or missing D yields an empty list and IsRoot false.
        // InstalledApplications keeps every RegisteredApp entry, including those whose blank ids
        // were dropped from the id list.
        return new ShowRegisteredAppsRequest(response?.D ?? new(), installedRegistrations)
        {
            InstalledApplications = apps.Applications.Where(a => a.Type == InstallationReference.TypeEnum.RegisteredApp).ToList(),
            IsRoot = response?.IsRoot ?? false
        };
    }
    public async Task<ShowRegistrationRequestsRequest> ShowRegistrationRequests(IFatClientContext ctx)
    {
        var response = await ctx.Client.Request<ListRegistrationRequestsResponse>(new ListRegistrationRequestsRequest());
        
        // Errors are not thrown here; the view gets whatever D holds, or an empty list when the
        // response or D is null.
        return new ShowRegistrationRequestsRequest(response?.D ?? new());
    }
}
