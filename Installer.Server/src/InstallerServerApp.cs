/*
 * Stores and reviews installer app registrations. Any authenticated user can submit a
 * registration, which is saved as Pending. The configured root user lists pending requests,
 * approves or rejects them, and changes the web and disabled flags. Approving an app that has feed
 * definitions also ensures a feed user exists for it. Approved registrations are listed to
 * authenticated callers, with disabled ones hidden from non-root callers. Approved, web-enabled,
 * non-disabled registrations are also returned as web installation references. Every handler first
 * rejects unauthenticated contexts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Base.Server.Abstractions;
using Installer.Model;

namespace Installer.Server
{
    public class InstallerServerApp : BaseServerApp
    {
        private readonly InstallerServerOptions _options;
        private readonly IMelneviaUserService _userService;

        public InstallerServerApp(IOptions<InstallerServerOptions> options, IMelneviaUserService userService)
            : base((ITranslator)null)
        {
            _options = options.Value;
            _userService = userService;
        }

        protected override Task ServerOnInit()
        {
            // Pairs each request/response type with its handler method through the base class's
            // AddAction.
            AddAction<RegisterAppRequest, RegisterAppResponse>(RequestAppRegistration);
            AddAction<ConfirmAppRegistrationRequest, ConfirmAppRegistrationResponse>(ConfirmAppRegistration);
            AddAction<ListRegisteredAppsRequest, ListRegisteredAppsResponse>(ListRegisteredApps);
            AddAction<ListRegistrationRequestsRequest, ListRegistrationRequestsResponse>(ListRegistrationRequests);
            AddAction<GetWebAppsRequest, GetWebAppsResponse>(GetWebApps);
            AddAction<UpdateAppSettingsRequest, UpdateAppSettingsResponse>(UpdateAppSettings);
            return Task.CompletedTask;
        }

        private async Task<RegisterAppResponse> RequestAppRegistration(
            IMelneviaServerContext ctx,
            RegisterAppRequest request)
        {
            if (ctx.IsNotAuthenticated())
                return new RegisterAppResponse().WithError(Translator, request, "NotAuthenticated");

            // A missing payload falls back to an empty entity, which is still stamped and inserted
            // below.
            var registration = request.D ?? new AppRegistrationEntity();

            // Preserve stable App.Id across re-registrations for the same repo
            var existing = ctx.Repository.Find<AppRegistrationEntity>(a => a.Repo == registration.Repo).FirstOrDefault();
            // Only the first stored record with the same Repo is consulted. If it carries an
            // App.Id such as "a1", the new request reuses "a1" even though it becomes a separate
            // record.
            if (existing != null && !string.IsNullOrWhiteSpace(existing.PackageInfo.App.Id))
            {
                registration.PackageInfo.App.Id = existing.PackageInfo.App.Id;
            }

            // A new App.Id is generated only when neither the payload nor an earlier record
            // supplied one.
            if (string.IsNullOrWhiteSpace(registration.PackageInfo.App.Id))
            {
                registration.PackageInfo.App.Id = IdProvider.Get();
            }

            // The record Id is always fresh, even on re-registration, so each request is its own
            // row. This Id is the AppId that ConfirmAppRegistration and UpdateAppSettings look up.
            registration.Id = IdProvider.Get();
            registration.RequestedBy = ctx.MelneviaIdSender;
            registration.RequestedAt = DateTime.UtcNow;
            // Any client-supplied status, requester or time is overwritten, so a stored request
            // always starts as Pending.
            registration.Status = RegistrationStatus.Pending;

            await ctx.Repository.Insert(registration);

            return new RegisterAppResponse { D = registration };
        }

        private async Task<ConfirmAppRegistrationResponse> ConfirmAppRegistration(
            IMelneviaServerContext ctx,
            ConfirmAppRegistrationRequest request)
        {
            if (ctx.IsNotAuthenticated())
                return new ConfirmAppRegistrationResponse().WithError(Translator, request, "NotAuthenticated");

            if (!IsRoot(ctx.MelneviaIdSender))
                return new ConfirmAppRegistrationResponse().WithError(Translator, request, "NotAuthorized");

            if (string.IsNullOrWhiteSpace(request.AppId))
                return new ConfirmAppRegistrationResponse().WithError(Translator, request, "AppIdRequired");

            // AppId is looked up as the registration record Id, not as PackageInfo.App.Id.
            var registration = await ctx.Repository.FindById<AppRegistrationEntity>(request.AppId);
            if (registration == null)
                return new ConfirmAppRegistrationResponse().WithError(Translator, request, "RegistrationNotFound_0", request.AppId);

            // Approve false sets Rejected rather than leaving the record Pending. Either way, the
            // confirmer and UTC time are stamped. WebEnabled changes only when the request sets
            // it.
            registration.Status = request.Approve ? RegistrationStatus.Approved : RegistrationStatus.Rejected;
            registration.ConfirmedAt = DateTime.UtcNow;
            registration.ConfirmedBy = ctx.MelneviaIdSender;
            if (request.WebEnabled.HasValue)
                registration.WebEnabled = request.WebEnabled.Value;

            // The record is saved before feed seeding, so the approval is already stored when
            // SeedFeedUsers runs.
            await ctx.Repository.Update(registration);

            if (request.Approve)
            {
                await SeedFeedUsers(ctx, registration);
            }

            return new ConfirmAppRegistrationResponse { D = registration };
        }

        // Ensures a "feed-{appId}" user exists for apps that define feeds.
        private async Task SeedFeedUsers(IMelneviaServerContext ctx, AppRegistrationEntity registration)
        {
            // Apps without feed definitions need no feed user. Otherwise, an App.Id of "a1" yields
            // the username "feed-a1", with a display name built from AppName.
            if (registration.PackageInfo.App.FeedDefinitions.Count == 0) return;

            var username = $"feed-{registration.PackageInfo.App.Id}";
            await _userService.EnsureFeedUser(username, $"Feed ({registration.AppName})");
        }

        private async Task<ListRegisteredAppsResponse> ListRegisteredApps(
            IMelneviaServerContext ctx,
            ListRegisteredAppsRequest req)
        {
            if (ctx.IsNotAuthenticated())
                return new ListRegisteredAppsResponse().WithError(Translator, req, "NotAuthenticated");

            // Root callers also see approved apps marked Disabled, while everyone else sees only
            // enabled ones. IsRoot in the response tells the client which view it received.
            var root = IsRoot(ctx.MelneviaIdSender);

            var apps = root
                ? ctx.Repository.Find<AppRegistrationEntity>(a => a.Status == RegistrationStatus.Approved)
                : ctx.Repository.Find<AppRegistrationEntity>(a => a.Status == RegistrationStatus.Approved && !a.Disabled);
                
            return new ListRegisteredAppsResponse(apps) { IsRoot = root };
        }

        private async Task<ListRegistrationRequestsResponse> ListRegistrationRequests(
            IMelneviaServerContext ctx,
            ListRegistrationRequestsRequest req)
        {
            if (ctx.IsNotAuthenticated())
                return new ListRegistrationRequestsResponse().WithError(Translator, req, "NotAuthenticated");

            // Pending requests are visible only to root, the same caller who may confirm them.
            if (!IsRoot(ctx.MelneviaIdSender))
                return new ListRegistrationRequestsResponse().WithError(Translator, req, "NotAuthorized");

            var pending = ctx.Repository.Find<AppRegistrationEntity>(
                a => a.Status == RegistrationStatus.Pending);

            return new ListRegistrationRequestsResponse(pending);
        }

        /// <summary>
        /// Both ids must be non-blank and equal under ordinal, case-sensitive comparison. An empty
        /// RootMelneviaId setting therefore makes every root-only action return NotAuthorized.
        /// </summary>
        private bool IsRoot(string melneviaId)
            => !string.IsNullOrWhiteSpace(melneviaId)
               && !string.IsNullOrWhiteSpace(_options.RootMelneviaId)
               && melneviaId == _options.RootMelneviaId;

        private Task<GetWebAppsResponse> GetWebApps(IMelneviaServerContext ctx, GetWebAppsRequest req)
        {
            if (ctx.IsNotAuthenticated())
                return Task.FromResult(new GetWebAppsResponse().WithError(Translator, req, "NotAuthenticated"));
            // Open to any authenticated caller, but limited to web-enabled apps that are approved
            // and not disabled.
            var registrations = ctx.Repository.Find<AppRegistrationEntity>(
                app => app.Status == RegistrationStatus.Approved
                       && app.WebEnabled
                       && !app.Disabled);
                       
            // A null token, or missing package or app info, becomes an empty string. Every
            // reference is typed Web and carries the registration record Id alongside the app Id.
            var references = registrations.Select(registration => new InstallationReference {
                RepositoryName = registration.Repo,
                AssetName = registration.AssetName,
                Tag = registration.Tag,
                Token = registration.GithubToken ?? string.Empty,
                RegistrationId = registration.Id,
                Id = registration.PackageInfo?.App?.Id ?? string.Empty,
                Type = InstallationReference.TypeEnum.Web
            }).ToList();
            
            var web = new InstalledApplications { 
                Applications = references
            };
            return Task.FromResult(new GetWebAppsResponse(web));
        }

        private async Task<UpdateAppSettingsResponse> UpdateAppSettings(
            IMelneviaServerContext ctx,
            UpdateAppSettingsRequest request)
        {
            if (ctx.IsNotAuthenticated())
                return new UpdateAppSettingsResponse().WithError(Translator, request, "NotAuthenticated");

            if (!IsRoot(ctx.MelneviaIdSender))
                return new UpdateAppSettingsResponse().WithError(Translator, request, "NotAuthorized");

            if (string.IsNullOrWhiteSpace(request.AppId))
                return new UpdateAppSettingsResponse().WithError(Translator, request, "AppIdRequired");

            var registration = await ctx.Repository.FindById<AppRegistrationEntity>(request.AppId);
            if (registration == null)
                return new UpdateAppSettingsResponse().WithError(Translator, request, "RegistrationNotFound_0", request.AppId);

            // Each flag is applied only when present, so omitted settings keep their stored
            // values. Status is never changed here.
            if (request.WebEnabled.HasValue)
                registration.WebEnabled = request.WebEnabled.Value;
            if (request.Disabled.HasValue)
                registration.Disabled = request.Disabled.Value;

            await ctx.Repository.Update(registration);

            return new UpdateAppSettingsResponse { D = registration };
        }
    }
}
