/*
 * Installs chat apps from a local DLL or from a GitHub release, and keeps a per-device list of
 * what the user installed so it can be replayed later. GitHub installs resolve a release, download
 * a .dll or the first .dll inside a .zip, load it with reflection, and install every concrete IApp
 * class under one shared id. Before installing, conflicting copies of the same repo or id are
 * uninstalled. The saved InstalledApplications list in device storage is read and rewritten by
 * several actions, so every writer loads the latest copy, changes it and stores it whole.
 * Registration and sharing are handed to other apps through context.RunAction.
 */
using Installer.Model;
using System.Text;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Net.Http.Headers;
using System.Text.Json;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Base;

namespace Installer.Client;

/// <summary>
/// Thin-client app whose public action methods are wired up in OnInit; installed apps live in the
/// injected manager, while the per-user record lives in device storage.
/// </summary>
public class InstallerApp : BaseThinClientApp
{
    /// <summary>
    /// Holds the installed apps keyed by id; GetApplications is read as key/value pairs, and
    /// Install and Uninstall take that key.
    /// </summary>
    private readonly IApplicationManager _applicationManager;
    public InstallerApp(IApplicationManager applicationManager) : base(new Melnevia.Chat.Base.I18N.StaticTranslator(I18N.set))
    {
        _applicationManager = applicationManager;
    }

    /// <summary>
    /// Registers each handler by its request and result types; the handlers marked AsUtility are
    /// flagged that way by the base class.
    /// </summary>
    protected override Task OnInit()
    {
        AddAction<ListApplicationResult>(ListApplications);
        AddAction<InstallationRequest, InstallationResult>(InstallFromDll);
        AddAction<InstallationRequest, PackageCreationResult>(CreatePackage);
        AddAction<InstallFromGithubRequest, InstallationResult>(InstallFromGithub);
        AddAction<InstallRegisteredAppRequest, InstallationResult>(InstallRegisteredApp);
        AddAction<UninstallRequest, InstallationResult>(Uninstall);
        AddAction<InstalledApplicationsResult>(GetInstalledApplications).AsUtility();
        AddAction<BatchInstallationResult>(InstallUserApplications).AsUtility();
        AddAction<InstallApplicationsRequest, BatchInstallationResult>(InstallApplications);
        AddAction<InstallFromGithubRequest, IPayload>(Share);
        AddAction<InstallFromGithubRequest, ApplicationPackageInformation>(Load);
        AddAction<ApplicationPackageInformation, ApplicationPackageInformation>(Reload);
        AddAction<ApplicationPackageInformation, ShowRegisterAppRequest>(StartRegistration);
        AddAction<InstallFromGithubRequest>(ShowInstallFromGithub).AsUtility();
        AddAction<BasePayload>(ToggleIsUtility).AsUtility();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Flips the instance-wide util flag that IsUtility reports, so each call switches this app
    /// between utility and non-utility.
    /// </summary>
    public async Task<BasePayload> ToggleIsUtility(IThinClientContext context)
    {
        util = !util;
        return new BasePayload();
    }

    public override bool IsUtility => util;

    public override string SVGIcon => @"<svg xmlns=""http://www.w3.org/2000/svg"" viewBox=""0 0 24 24"" fill=""currentColor""><path d=""M12 2L1 7v2h22V7L12 2zm0 2.18L19.53 7H4.47L12 4.18zM4 10v10h16V10H4zm2 2h2v6H6v-6zm4 0h2v6h-2v-6z""/></svg>";

    /// <summary>
    /// Repeats Load with the request stored in PackageSource, so the same repo, tag and token are
    /// resolved again and a newer release can be picked up when no tag was pinned.
    /// </summary>
    public async Task<ApplicationPackageInformation> Reload(IThinClientContext context, ApplicationPackageInformation information)
    {
        return await Load(context, information.PackageSource);
    }

    /// <summary>
    /// Downloads and inspects a release without installing it, returning metadata for a
    /// confirmation step. Each failure copies Code and Message onto the partially filled info and
    /// returns early, so callers must check Code before reading App.
    /// </summary>
    public async Task<ApplicationPackageInformation> Load(IThinClientContext context, InstallFromGithubRequest request)
    {

        var info = new ApplicationPackageInformation
        {
            Repo = request?.Repo ?? string.Empty,
            AssetName = string.Empty,
            PackageSource = request,
        };

        var download = await DownloadDllFromGithub(request);
        if (!download.Success)
        {
            info.Code = download.Code;
            info.Message = download.Message;
            return info;
        }

        // Tag and asset name are recorded before inspection so that a later failure still reports
        // which release was tried.
        info.Tag = download.Tag ;
        info.AssetName = download.AssetName ;

        var inspect = await InspectAssemblyForApps(download.DllBytes!, request.Repo, download.Tag!, download.AssetName!, Services);
        if (!inspect.Success)
        {
            info.Code = inspect.Code;
            info.Message = inspect.Message;
            return info;
        }

        // Exactly one app type is accepted, because registration describes a single App. For
        // example, an assembly with two IApp classes fails here with NO_APPS_FOUND even though
        // inspection succeeded.
        if (inspect.Apps == null || inspect.Apps.Count ==0 || inspect.Apps.Count>1)
        {
            info.Code = "NO_APPS_FOUND";
            info.Message = "No applications found in the specified GitHub release asset, or more than one application found.";
            return info;
        }
        info.App = inspect.Apps.First();

        return info;
    }

    /// <summary>
    /// Turns loaded package info into a pending registration. A fresh id is assigned first; if the
    /// registry already lists the same repo (trimmed, case-insensitive), that entry's app id
    /// replaces it so a re-registration keeps the existing install id.
    /// </summary>
    public async Task<ShowRegisterAppRequest> StartRegistration(IThinClientContext context, ApplicationPackageInformation info)
    {
        var application = info.App;
        info.App.Id = IdProvider.Get();

        // Asks the registry app for its current list; a result of another type becomes null
        // through the as cast and is treated as no match.
        var availableApps = await context.RunAction("Installer.Client.AppRegistryApp", "ShowRegisteredApps", null) as ShowRegisteredAppsRequest;
        var exiting = availableApps?.D?.FirstOrDefault(a =>!string.IsNullOrWhiteSpace(a.Repo) &&string.Equals(a.Repo.Trim(), info.Repo?.Trim(), StringComparison.OrdinalIgnoreCase));
        if (exiting != null)
        {
            info.App.Id = exiting.PackageInfo.App.Id;
        }

        // AssetName is left empty and the GitHub token is carried over, so a later install
        // resolves the asset again from the repo and tag.
        var registration = new AppRegistrationEntity
        {
            AppName = application?.Name ?? info.Repo,
            Description = application is { } app
                ? $"Discovered ({(!string.IsNullOrEmpty(app.Name) ? app.Name : app.TypeName)}) from {info.Repo}@{info.Tag}"
                : $"Discovered from {info.Repo}@{info.Tag}",
            RequestedBy = context.User.Id ,
            RequestedAt = DateTime.UtcNow,
            Status = RegistrationStatus.Pending,
            Repo = info.Repo,
            Tag = info.Tag,
            AssetName = string.Empty,
            GithubToken = info.PackageSource?.Token ?? string.Empty,
            PackageInfo = info,
        };

        return new ShowRegisterAppRequest(registration);
    }

    /// <summary>
    /// Forwards the request unchanged to the share app's Share action and returns whatever payload
    /// it yields.
    /// </summary>
    public async Task<IPayload> Share(IThinClientContext context, InstallFromGithubRequest request)
    {
        return await context.RunAction("Melnevia.Chat.Client.Components.Apps.Share.ShareApp", "Share", request);
    }
    /// <summary>
    /// Replays the saved install list for this device. Without device storage, an empty list is
    /// passed on and the batch result has no entries.
    /// </summary>
    public async Task<BatchInstallationResult> InstallUserApplications(IThinClientContext context)
    {
        var userApps = new InstalledApplications();
        if (context.DeviceStorage != null)
        {
            userApps = await context.DeviceStorage.Get<InstalledApplications>(InstalledApplications.InstalledApplicationsId) ?? new InstalledApplications();
        }

        return await InstallApplications(context, new InstallApplicationsRequest(userApps) );
    }

    /// <summary>
    /// Installs each saved reference in turn, adding one result per entry. An exception from one
    /// entry is caught and recorded, so the loop always continues to the remaining entries.
    /// </summary>
    public async Task<BatchInstallationResult> InstallApplications(IThinClientContext context, InstallApplicationsRequest request)
    {
        var result = new BatchInstallationResult();
        var applications = request.D?.Applications ?? new List<InstallationReference>();

        foreach (var app in applications)
        {
            try
            {
                // Both saved kinds go through the GitHub path with their stored Id. Because that
                // Id is non-blank, InstallFromGithub installs under it and does not save the entry
                // again, which avoids duplicating the list during a replay.
                if (app.Type == InstallationReference.TypeEnum.GithubPackage   || app.Type == InstallationReference.TypeEnum.RegisteredApp)
                {
                    var installRequest = new InstallFromGithubRequest()
                    {
                         Repo = app.RepositoryName,
                          Tag = app.Tag,
                           Token = app.Token,
                            Id = app.Id

                    };

                    var installResult = await InstallFromGithub(context, installRequest);
                    result.InstallationResults.Add(new InstallationResult()
                    {
                        Code = installResult.IsError() ? "INSTALL_ERROR" : "INSTALL_SUCCESS",
                        Message = $"Installation of {app.RepositoryName}@{app.Tag} from {app.RepositoryName} {(installResult.IsError() ? "failed: " + installResult.Message : "succeeded")}"
                    });
                }
                else
                {
                    result.InstallationResults.Add(new InstallationResult()
                    {
                        Code = "INSTALL_UNKNOWN_TYPE",
                        Message = "Unknown installation type for " + app.AssetName + " from " + app.RepositoryName
                    });
                }
            }
            catch (Exception ex)
            {
                result.InstallationResults.Add(new InstallationResult()
                {
                    Code = "INSTALL_EXCEPTION",
                    Message = $"Exception while installing {app.AssetName} from {app.RepositoryName}: {ex.Message}"
                });
            }
        }

        return result;
    }

    /// <summary>
    /// Reads a local DLL into a single base64 DataFile inside an App package. On success Code is
    /// left unset; only the not-found and read-failure paths set it.
    /// </summary>
    public async Task<PackageCreationResult> CreatePackage(IThinClientContext context, InstallationRequest package)
    {
        var result = new PackageCreationResult();
        // A null or empty path and a path that does not exist on disk both end here with
        // FILE_NOT_FOUND.
        if (string.IsNullOrEmpty(package.DllPath) || !File.Exists(package.DllPath))
        {
            result.Message = "DLL file not found or path is invalid";
            result.Code = "FILE_NOT_FOUND";
            return result;
        }

        try
        {
            var dllBytes = await File.ReadAllBytesAsync(package.DllPath);
            var dataFile = new DataFile
            {
                Name = Path.GetFileName(package.DllPath),
                ContentBase64 = Convert.ToBase64String(dllBytes),
            };

            result.D = new MelneviaPackage();
            result.D.Files = new List<DataFile> { dataFile };
            result.D.Type = PackageType.App;

            return result;
        }
        catch (Exception ex)
        {
            result.Message = "Failed to load DLL: " + ex.Message;
            result.Code = "LOAD_ERROR";
            return result;
        }
    }

    /// <summary>
    /// Lists every app in the manager, marking InstalledByUser when its key appears among the ids
    /// saved in device storage. Without device storage, every app is reported with InstalledByUser
    /// false.
    /// </summary>
    public async Task<ListApplicationResult> ListApplications(IThinClientContext context)
    {
        var installedIds = new HashSet<string>();
        if (context.DeviceStorage != null)
        {
            var stored = await context.DeviceStorage.Get<InstalledApplications>(InstalledApplications.InstalledApplicationsId) ?? new InstalledApplications();
            installedIds = new HashSet<string>(stored.Applications.Select(a => a.Id ));
        }
        var result = new ListApplicationResult()
        {
            D = _applicationManager.GetApplications().Select(ap => new ApplicationInfo()
            {
                Id = ap.Key,
                Name = ap.Value.Name,
                InstalledByUser = installedIds.Contains(ap.Key)
            }).ToList()
        };
        return result;
    }

    /// <summary>
    /// Starts true and is changed only by ToggleIsUtility; it lives on the instance, so the setting
    /// is not persisted.
    /// </summary>
    private bool util = true;

    /// <summary>
    /// Returns the saved install list, or an empty one when the device has no storage or nothing
    /// has been saved yet.
    /// </summary>
    public async Task<InstalledApplicationsResult> GetInstalledApplications(IThinClientContext context)
    {
        var result = new InstalledApplicationsResult();
        if (context.DeviceStorage == null)
        {
            result.D = new InstalledApplications();
            return result;
        }

        result.D = await context.DeviceStorage.Get<InstalledApplications>(InstalledApplications.InstalledApplicationsId) ?? new InstalledApplications();
        return result;
    }

    /// <summary>
    /// Removes the app from the manager first, then drops every saved reference with the same id.
    /// Storage is written only when something was actually removed.
    /// </summary>
    public async Task<InstallationResult> Uninstall(IThinClientContext context, UninstallRequest request)
    {
        var result = new InstallationResult();
        // A blank or whitespace id is rejected before the manager is touched.
        if (string.IsNullOrWhiteSpace(request.Id))
        {
            result.Code = "INVALID_ID";
            result.Message = "Invalid application id";
            return result;
        }

        try
        {
            await _applicationManager.Uninstall(request.Id);
            if (context.DeviceStorage != null)
            {
                var stored = await context.DeviceStorage.Get<InstalledApplications>(InstalledApplications.InstalledApplicationsId) ?? new InstalledApplications();
                var before = stored.Applications.Count;
                stored.Applications.RemoveAll(a => a.Id == request.Id);
                if (stored.Applications.Count != before)
                {
                    await context.DeviceStorage.Store(stored);
                }
            }

            // Code stays unset on success, so callers tell success apart only by the absence of an
            // error code.
            result.Message = "Successfully uninstalled " + request.Id;
            return result;
        }
        catch (Exception ex)
        {
            result.Code = "UNINSTALL_ERROR";
            result.Message = ex.Message;
            return result;
        }
    }

    /// <summary>
    /// If the same GitHub repo is already installed with a different tag, or the target installed app id
    /// is already taken, uninstall it so the new package can be installed in its place.
    /// </summary>
    public async Task EnsureNoConflictingGithubInstall(IThinClientContext context, string? repo, string? tag, string installId)
    {
        // Without a repo there is no saved entry to match against, so no conflict check is done at
        // all.
        if (string.IsNullOrWhiteSpace(repo))
        {
            return;
        }

        var stored = new InstalledApplications();
        try
        {
            // A device without storage makes this call throw as well, which routes it to the same
            // fallback as a failed read.
            stored = await context.DeviceStorage.Get<InstalledApplications>(InstalledApplications.InstalledApplicationsId) ?? new InstalledApplications();
        }
        catch
        {
            // Fall back to checking the current in-memory installed apps.
            await UninstallIfInstalled(installId, tag ?? string.Empty, null);
            return;
        }

        // Repo and tag are trimmed and compared case-insensitively. For example, a saved "
        // Owner/Repo " with tag "V1" matches a request for "owner/repo" with tag "v1", and then
        // nothing is changed.
        var normalizedRepo = repo.Trim();
        var targetTag = (tag ?? string.Empty).Trim();

        var existingEntry = stored.Applications.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a.RepositoryName) &&string.Equals(a.RepositoryName.Trim(), normalizedRepo, StringComparison.OrdinalIgnoreCase));

        bool savedChanged = false;
        if (existingEntry != null)
        {
            var existingTag = (existingEntry.Tag ?? string.Empty).Trim();
            if (!string.Equals(existingTag, targetTag, StringComparison.OrdinalIgnoreCase))
            {
                // Uninstall the old app from the manager if it is installed
                if (!string.IsNullOrWhiteSpace(existingEntry.Id) && _applicationManager.GetApplications().Any(a => a.Key == existingEntry.Id))
                {
                    await _applicationManager.Uninstall(existingEntry.Id);
                }

                // Remove all saved references for this repo so we can insert a fresh one
                stored.Applications.RemoveAll(a => !string.IsNullOrWhiteSpace(a.RepositoryName) && string.Equals(a.RepositoryName.Trim(), normalizedRepo, StringComparison.OrdinalIgnoreCase));
                savedChanged = true;
            }
        }

        // Runs whether or not the tag matched; it receives the entry found before removal so that
        // a same-id, same-tag install can be left in place.
        await UninstallIfInstalled(installId, targetTag, existingEntry);

        // Storage is written only when references were removed. The new reference is added later
        // by the install path, after installation succeeds.
        if (savedChanged && context.DeviceStorage != null)
        {
            await context.DeviceStorage.Store(stored);
        }
    }

    /// <summary>
    /// Decides whether the app installed under installId must go. It is kept only when the known
    /// saved entry has this exact id and the same trimmed tag. For example, an entry with id X and
    /// tag v1 keeps X for target v1, but a null entry or target v2 leads to Uninstall(X).
    /// </summary>
    private async Task UninstallIfInstalled(string installId, string targetTag, InstallationReference? existingEntry)
    {
        if (!_applicationManager.GetApplications().Any(a => a.Key == installId))
        {
            return;
        }

        if (existingEntry != null && existingEntry.Id == installId &&
            string.Equals((existingEntry.Tag ?? string.Empty).Trim(), targetTag, StringComparison.OrdinalIgnoreCase))
        {
            // Same tag – no conflict to resolve.
            return;
        }

        // No saved entry or tag mismatch – ensure the in-memory app is gone too
        await _applicationManager.Uninstall(installId);
    }

    /// <summary>
    /// Records a GitHub install against its repo: an entry matching the trimmed repo
    /// case-insensitively is updated in place, otherwise a new one is appended. The whole list is
    /// then stored again.
    /// </summary>
    private static async Task AddToSavedPackages(IThinClientContext context, InstallFromGithubRequest request,string assetName, string installedAppId)
    {
        if (context.DeviceStorage == null)
        {
            return;
        }
        var deviceStorage = context.DeviceStorage;
        var installedApps = await deviceStorage.Get<InstalledApplications>(InstalledApplications.InstalledApplicationsId) ?? new InstalledApplications();
        // A null request repo never equals a non-null trimmed name, so it always leads to a new
        // entry being appended.
        var existing = installedApps.Applications.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a.RepositoryName) && string.Equals(a.RepositoryName.Trim(), request.Repo?.Trim(), StringComparison.OrdinalIgnoreCase));
        if (existing != null)
        {
            existing.AssetName = assetName;
            existing.Tag = request.Tag ?? string.Empty;
            existing.Token = request.Token ?? string.Empty;
            existing.Type = InstallationReference.TypeEnum.GithubPackage;
            existing.Id = installedAppId;
        }
        else
        {
            installedApps.Applications.Add(new InstallationReference()
            {
                RepositoryName = request.Repo,
                AssetName = assetName,
                Tag = request.Tag ?? string.Empty,
                Token = request.Token ?? string.Empty,
                Type = InstallationReference.TypeEnum.GithubPackage,
                Id = installedAppId,
            });
        }

        await deviceStorage.Store(installedApps);
    }

    /// <summary>
    /// Records a registered-app install keyed by RegistrationId instead of repo. An existing entry
    /// has its tag, token and type refreshed but keeps its Id and repo; a new entry carries the
    /// installed id.
    /// </summary>
    private static async Task AddToSavedRegisteredApp(IThinClientContext context, AppRegistrationEntity registration, string installedAppId)
    {
        if (context.DeviceStorage == null)
        {
            return;
        }

        var deviceStorage = context.DeviceStorage;
        var installedApps = await deviceStorage.Get<InstalledApplications>(InstalledApplications.InstalledApplicationsId) ?? new InstalledApplications();
        // Entries with an empty RegistrationId never match, so GitHub-only references are not
        // taken over by a registration.
        var existing = installedApps.Applications.FirstOrDefault(a => !string.IsNullOrEmpty(a.RegistrationId) && a.RegistrationId == registration.Id );
        if (existing != null)
        {
            existing.Tag = registration.Tag;
            existing.Token = registration.GithubToken ?? string.Empty;
            existing.RegistrationId = registration.Id ?? string.Empty;
            existing.Type = InstallationReference.TypeEnum.RegisteredApp;
        }
        else
        {
            installedApps.Applications.Add(new InstallationReference()
            {
                RepositoryName = registration.Repo,
                AssetName = registration.AssetName,
                Tag = registration.Tag,
                Token = registration.GithubToken ?? string.Empty,
                RegistrationId = registration.Id ?? string.Empty,
                Type = InstallationReference.TypeEnum.RegisteredApp,
                Id = installedAppId,
            });
        }

        await deviceStorage.Store(installedApps);
    }

    /// <summary>
    /// Installs every concrete IApp class in the assembly under the same appId, so InstalledAppId
    /// ends up as that id once any type is installed. The first exception stops the loop with
    /// INSTALL_ERROR, and types installed before it remain installed.
    /// </summary>
    private async Task<InstallationResult> InstallAppsFromAssembly(System.Reflection.Assembly assembly, string appId)
    {
        var result = new InstallationResult();
        var appTypes = assembly.GetTypes()
            .Where(type => type.IsClass && !type.IsAbstract && typeof(IApp).IsAssignableFrom(type))
            .ToList();

        if (!appTypes.Any())
        {
            result.Message = "No classes implementing IApp interface found in the assembly";
            result.Code = "NO_APPS_FOUND";
            return result;
        }

        var installedApps = new List<string>();
        foreach (var appType in appTypes)
        {
            try
            {
                IApp? appInstance = null;
                var constructors = appType.GetConstructors();

                // A constructor taking only an ITranslator is preferred and is given null; a
                // parameterless constructor is the fallback, and types with neither are skipped
                // but still named in the summary.
                if (constructors.FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType == typeof(ITranslator)) is not null)
                {
                    appInstance = (IApp)Activator.CreateInstance(appType, new object?[] { null })!;
                }
                else if (constructors.FirstOrDefault(c => c.GetParameters().Length == 0) is not null)
                {
                    appInstance = (IApp)Activator.CreateInstance(appType)!;
                }

                if (appInstance == null)
                {
                    installedApps.Add(appType.Name + ": no suitable constructor");
                    continue;
                }

                await _applicationManager.Install(appId, appInstance);
                installedApps.Add(appType.Name + " (ID: " + appId + ")");
                result.InstalledAppId = appId;
            }
            catch (Exception ex)
            {
                result.Message = "Failed to install " + appType.Name + ": " + ex.Message;
                result.Code = "INSTALL_ERROR";
                return result;
            }
        }

        // The count includes the entries noted as having no suitable constructor, so "2
        // application(s)" may mean one installed type and one skipped type.
        result.Message = $"Successfully installed {installedApps.Count} application(s): {string.Join(", ", installedApps)}";
        return result;
    }

    /// <summary>
    /// Maps any string to a fixed-length id: the SHA-256 of its UTF-8 bytes as 64 lowercase hex
    /// characters, so equal inputs always give equal ids. A null input is hashed as an empty
    /// string.
    /// </summary>
    private static string SanitizeId(string? input)
    {
        if (input == null) { input = string.Empty; }

        using var sha = SHA256.Create();
        var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(input));
        return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
    }

    /// <summary>
    /// Installs from a local path by going through CreatePackage, so the same checks and base64
    /// round trip apply, and then loads the bytes directly as an assembly.
    /// </summary>
    public async Task<InstallationResult> InstallFromDll(IThinClientContext context, InstallationRequest request)
    {
        var result = new InstallationResult();
        try
        {
            var package = await CreatePackage(context, request);
            if (package.IsError())
            {
                result.Message = package.Message;
                result.Code = package.Code;
                return result;
            }

            if (package == null || package.D == null || package.D.Files == null || !package.D.Files.Any())
            {
                result.Message = "No files in package";
                result.Code = "NO_FILES";
                return result;
            }

            if (package.D.Files.Count != 1)
            {
                result.Message = "Too many files in package";
                result.Code = "TOO_MANY_DLL";
                return result;
            }

            var bytes = Convert.FromBase64String(package.D.Files.First().ContentBase64);
            var assembly = System.Reflection.Assembly.Load(bytes);

            // The id comes from the path, so reinstalling the same path reuses the id. The result
            // is "local-" followed by 64 hex characters, 70 characters in all.
            var appId = "local-" + SanitizeId(request.DllPath);
            return await InstallAppsFromAssembly(assembly, appId);
        }
        catch (Exception ex)
        {
            result.Message = "Failed to load DLL: " + ex.Message;
            result.Code = "LOAD_ERROR";
            return result;
        }
    }

    /// <summary>
    /// Resolves a release and returns the DLL bytes together with the chosen tag and asset name.
    /// Every failure returns Success false with a code, and DllBytes is non-null only on success.
    /// The one HttpClient is reused for both the release listing and the asset download, so the
    /// token header applies to both.
    /// </summary>
    private async Task<DownloadResult> DownloadDllFromGithub(InstallFromGithubRequest request)
    {
        // Only the presence of a slash is checked; "owner/repo" passes, while "repo" is rejected
        // before any request is sent.
        if (string.IsNullOrWhiteSpace(request?.Repo) || !request.Repo.Contains('/'))
        {
            return new DownloadResult(false, "INVALID_REPO", "Invalid repo format. Use 'owner/repo'.", string.Empty, string.Empty, null);
        }

        var repo = request.Repo.Trim();
        using var http = CreateHttpClient(request);

        HttpResponseMessage releasesResponse;
        try
        {
            releasesResponse = await http.GetAsync($"{GithubApiUrl}/repos/{repo}/releases");
        }
        catch (Exception ex)
        {
            return new DownloadResult(false, "NETWORK_ERROR", "Failed to contact GitHub: " + ex.Message, string.Empty, string.Empty, null);
        }

        if (!releasesResponse.IsSuccessStatusCode)
        {
            return new DownloadResult(false, "GITHUB_ERROR", $"GitHub returned {(int)releasesResponse.StatusCode}: {releasesResponse.ReasonPhrase}", string.Empty, string.Empty, null);
        }

        var json = await releasesResponse.Content.ReadAsStringAsync();
        using var doc = JsonDocument.Parse(json);
        var root = doc.RootElement;
        // The body is enumerated as a JSON array, matching GitHub's releases listing.
        var releases = root.EnumerateArray().ToArray();
        if (releases.Length == 0)
        {
            return new DownloadResult(false, "NO_RELEASES", "No releases found for the repository.", string.Empty, string.Empty, null);
        }

        JsonElement selected;
        // A given tag must match a tag_name case-insensitively. Without a tag, the newest
        // non-prerelease is chosen by published_at, which sorts correctly as a string because
        // GitHub returns ISO 8601 UTC timestamps. Releases missing the field sort last.
        if (!string.IsNullOrWhiteSpace(request.Tag))
        {
            selected = releases.FirstOrDefault(r => r.TryGetProperty("tag_name", out var tn) && (tn.GetString()?.Equals(request.Tag, StringComparison.OrdinalIgnoreCase) ?? false));
            if (selected.ValueKind == JsonValueKind.Undefined)
            {
                return new DownloadResult(false, "TAG_NOT_FOUND", $"Release with tag '{request.Tag}' not found.", string.Empty, string.Empty, null);
            }
        }
        else
        {
            selected = releases.Where(r => r.TryGetProperty("prerelease", out var pr2) ? pr2.GetBoolean() == false : true)
                               .OrderByDescending(r => r.TryGetProperty("published_at", out var pa) ? pa.GetString() : string.Empty)
                               .FirstOrDefault();
            // When every release is a prerelease the filtered set is empty, so the first release
            // in the listing is used instead.
            if (selected.ValueKind == JsonValueKind.Undefined)
            {
                selected = releases.First();
            }
        }

        var tag = selected.GetProperty("tag_name").GetString() ?? string.Empty;
        var assets = selected.GetProperty("assets").EnumerateArray();

        JsonElement? dllAsset = null;
        JsonElement? zipAsset = null;
        // The first .dll asset wins immediately. A .zip is used only when no .dll appears at all;
        // for example, with assets [a.zip, b.dll, c.zip], b.dll is picked.
        foreach (var a in assets)
        {
            var name = a.GetProperty("name").GetString() ?? string.Empty;
            if (name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            {
                dllAsset = a;
                break;
            }
            
            if (zipAsset == null && name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                zipAsset = a;
            }
        }

        if (!dllAsset.HasValue && !zipAsset.HasValue)
        {
            return new DownloadResult(false, "NO_ASSET_DLL", "No suitable asset (.dll or .zip) found in the latest release.", tag, string.Empty, null);
        }

        var asset = dllAsset ?? zipAsset!.Value;
        string downloadUrl;
        // The API asset url is preferred because, together with the octet-stream Accept header
        // below, GitHub returns the binary itself and honours the token. browser_download_url is
        // the fallback.
        if (asset.TryGetProperty("url", out var urlElem) && urlElem.GetString() != null)
        {
            downloadUrl = urlElem.GetString()!;
        }
        else
        {
            downloadUrl = asset.GetProperty("browser_download_url").GetString() ?? null!;
        }
        var assetName = asset.GetProperty("name").GetString() ?? "asset";

        if (string.IsNullOrEmpty(downloadUrl))
        {
            return new DownloadResult(false, "NO_DOWNLOAD_URL", "Could not determine asset download URL.", tag, assetName, null);
        }

        byte[] assetBytes;
        try
        {
            using var httpRequest = new HttpRequestMessage(HttpMethod.Get, downloadUrl);
            httpRequest.Headers.Accept.Clear();
            httpRequest.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/octet-stream"));

            // ResponseHeadersRead lets the status be checked before the body is read; the full
            // body is still buffered into memory afterwards.
            var dllResp = await http.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
            if (!dllResp.IsSuccessStatusCode)
            {
                return new DownloadResult(false, "DOWNLOAD_ERROR", $"Failed to download asset: GitHub returned {(int)dllResp.StatusCode} {dllResp.ReasonPhrase}", tag, assetName, null);
            }

            assetBytes = await dllResp.Content.ReadAsByteArrayAsync();
        }
        catch (Exception ex)
        {
            return new DownloadResult(false, "DOWNLOAD_ERROR", "Failed to download asset: " + ex.Message, tag, assetName, null);
        }

        // Non-DLL assets are unpacked here, and any extraction failure keeps the tag and asset
        // name so the message can name the release.
        var extracted = ExtractDllBytesFromAsset(assetBytes, assetName, out var extractErrorCode, out var extractErrorMessage);
        if (extracted == null)
        {
            return new DownloadResult(false, extractErrorCode, extractErrorMessage, tag, assetName, null);
        }

        return new DownloadResult(true, null, null, tag, assetName, extracted);
    }

    /// <summary>
    /// Returns the bytes unchanged for a .dll name. Any other name is read as a ZIP, and the first
    /// entry whose file name ends in .dll is returned, whatever folder it sits in. On failure it
    /// returns null and fills both out values.
    /// </summary>
    private static byte[]? ExtractDllBytesFromAsset(byte[] assetBytes, string assetName, out string? errorCode, out string? errorMessage)
    {
        errorCode = null;
        errorMessage = null;
        if (assetName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
        {
            return assetBytes;
        }

        try
        {
            using var msZip = new MemoryStream(assetBytes);
            using var archive = new ZipArchive(msZip, ZipArchiveMode.Read);
            var entry = archive.Entries.FirstOrDefault(e => e.Name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                errorCode = "NO_DLL_IN_ZIP";
                errorMessage = "No .dll found inside the downloaded ZIP asset.";
                return null;
            }

            using var entryStream = entry.Open();
            using var ms = new MemoryStream();
            entryStream.CopyTo(ms);
            return ms.ToArray();
        }
        catch (Exception ex)
        {
            errorCode = "ZIP_ERROR";
            errorMessage = "Failed to inspect ZIP asset: " + ex.Message;
            return null;
        }
    }

    /// <summary>
    /// Loads the assembly and describes each concrete IApp class without installing it. A type that
    /// cannot be built or initialised still gets an entry, marked in Name and Actions, so one bad
    /// type does not hide the others; only a failure to load or scan the assembly fails the whole
    /// call.
    /// </summary>
    private async Task<(bool Success, string? Code, string? Message, List<PackageApplicationInfo>? Apps)> InspectAssemblyForApps(
        byte[] dllBytes,
        string? repo,
        string tag,
        string assetName,
        IPlatformServices platformServices)
    {
        try
        {
            var assembly = System.Reflection.Assembly.Load(dllBytes);
            var appTypes = assembly.GetTypes()
                .Where(type => type.IsClass && !type.IsAbstract && typeof(IApp).IsAssignableFrom(type))
                .ToList();

            if (!appTypes.Any())
            {
                return (false, "NO_APPS_FOUND", "No classes implementing IApp interface found in the assembly", new List<PackageApplicationInfo>());
            }

            var apps = new List<PackageApplicationInfo>();
            foreach (var appType in appTypes)
            {
                var appInfo = new PackageApplicationInfo { TypeName = appType.FullName ?? appType.Name };
                try
                {
                    IApp? appInstance = null;
                    var constructors = appType.GetConstructors();
                    if (constructors.FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType == typeof(ITranslator)) is not null)
                    {
                        appInstance = (IApp)Activator.CreateInstance(appType, new object?[] { null })!;
                    }
                    else if (constructors.FirstOrDefault(c => c.GetParameters().Length == 0) is not null)
                    {
                        appInstance = (IApp)Activator.CreateInstance(appType)!;
                    }

                    if (appInstance == null)
                    {
                        appInfo.Name = "<unable to instantiate>";
                        appInfo.Actions.Add("<no instance>");
                        apps.Add(appInfo);
                        continue;
                    }

                    // Init needs an id, so a stable hash of repo, tag, asset and type is used; the
                    // same release and type always yield the same id.
                    await appInstance.Init(SanitizeId($"{repo}@{tag}:{assetName}:{appType.FullName}"), platformServices);
                    appInfo.Name = appInstance.Name;
                    // A separate fresh Id is what Load passes on as App.Id, and StartRegistration
                    // may replace it later.
                    appInfo.Id = IdProvider.Get();
                    appInfo.IsUtility = appInstance.IsUtility;
                    appInfo.Actions = appInstance.GetActions().Select(a => a.Name).ToList();
                    appInfo.Controls = appInstance.GetControls().Select(c => c.ControlType.FullName ?? c.ControlType.Name).ToList();
                    appInfo.StorageDefinitions = appInstance.GetStorageDefinitions().Where(e=>e!= null).Select(e => new StorageDefinitionInfo { TypeName = e.TypeName, JsonSchema=e.JsonSchema ?? string.Empty }).ToList();
                    appInfo.FeedDefinitions = appInstance.GetFeedDefinitions().Select(f => f.AppId).ToList();

                    appInstance = null; // Do not keep instance
                }
                catch (Exception ex)
                {
                    appInfo.Name = "<error>";
                    appInfo.Actions.Add("Error: " + ex.Message);
                }

                apps.Add(appInfo);
            }

            return (true, null, null, apps);
        }
        catch (Exception ex)
        {
            return (false, "ASSEMBLY_LOAD_ERROR", "Failed to load assembly from asset: " + ex.Message, new List<PackageApplicationInfo>());
        }
    }

    /// <summary>
    /// Downloads, resolves the install id, clears conflicts, installs, and saves a reference only
    /// for generated ids. Download errors are returned as they are; load and install exceptions
    /// become ASSEMBLY_LOAD_ERROR.
    /// </summary>
    public async Task<InstallationResult> InstallFromGithub(IThinClientContext context, InstallFromGithubRequest request)
    {
        var result = new InstallationResult();

        var download = await DownloadDllFromGithub(request);
        if (!download.Success)
        {
            result.Code = download.Code;
            result.Message = download.Message;
            return result;
        }

        try
        {
            var assembly = System.Reflection.Assembly.Load(download.DllBytes!);
            var baseId = request.Id;
            // A non-blank request Id is used as given; otherwise the id hashes repo, tag and
            // asset. For example, Id null with owner/repo, tag v2 and app.dll becomes "local-"
            // plus the hash of "owner/repo@v2:app.dll", so a new tag yields a new id.
            var newId = (baseId != null && baseId.Trim() != string.Empty) ? baseId : "local-" + SanitizeId($"{request.Repo}@{download.Tag}:{download.AssetName}");

            // Runs before installing so that an older tag of the same repo, or another app holding
            // this id, is removed first.
            await EnsureNoConflictingGithubInstall(context, request.Repo, download.Tag, newId);

            var installResult = await InstallAppsFromAssembly(assembly, newId);
            // An install under a given id (a registered app, or a kept one installed again) is kept by its caller.
            if (!installResult.IsError() && newId != baseId)
            {
                await AddToSavedPackages(context, request, download.AssetName!, installResult.InstalledAppId);
            }
            return installResult;
        }
        catch (Exception ex)
        {
            result.Message = "Failed to load assembly from asset: " + ex.Message;
            result.Code = "ASSEMBLY_LOAD_ERROR";
            return result;
        }
    }

    /// <summary>
    /// Installs a registration under the app id chosen at registration time and, only on success,
    /// records it as a registered app.
    /// </summary>
    public async Task<InstallationResult> InstallRegisteredApp(IThinClientContext context, InstallRegisteredAppRequest request)
    {
        var result = new InstallationResult();
        var registration = request?.D;
        if (registration == null)
        {
            result.Code = "INVALID_REQUEST";
            result.Message = "Registration data is missing.";
            return result;
        }

        // Because this id is passed as the request Id, InstallFromGithub skips its own save, and
        // the registered-app record written below is the only one added.
        var installId = registration.PackageInfo.App.Id;
        var installRequest = new InstallFromGithubRequest()
        {
            Repo = registration.Repo,
            Tag = registration.Tag,
            Token = registration.GithubToken,
            Id = installId
        };
        var installResult = await InstallFromGithub(context, installRequest);
        if (!installResult.IsError())
        {
            await AddToSavedRegisteredApp(context, registration, installResult.InstalledAppId);
        }

        return installResult;
    }

    /// <summary>
    /// Returns a blank request.
    /// </summary>
    public Task<InstallFromGithubRequest> ShowInstallFromGithub(IThinClientContext ctx)
    {
        return Task.FromResult(new InstallFromGithubRequest());
    }

    /// <summary>
    /// Base address of GitHub's REST API that releases are read from; a host may point it elsewhere.
    /// </summary>
    public static string GithubApiUrl { get; set; } = "https://api.github.com";

    /// <summary>
    /// Builds a client for GitHub calls; it is virtual so a subclass can supply its own. GitHub's
    /// API rejects requests without a User-Agent, hence the fixed agent string.
    /// </summary>
    protected virtual HttpClient CreateHttpClient(InstallFromGithubRequest? request)
    {
        var http = new HttpClient();
        http.DefaultRequestHeaders.UserAgent.ParseAdd("Melnevia-Installer/1.0 (anonymous)");

        var token = request?.Token?.Trim();
        if (!string.IsNullOrWhiteSpace(token))
        {
            // A leading "token " (6 characters) or "bearer " (7 characters) is stripped in any
            // letter case, so "Bearer abc" and "abc" both end up as the header "token abc".
            if (token.StartsWith("token ", StringComparison.OrdinalIgnoreCase))
            {
                token = token.Substring(6).Trim();
            }
            else if (token.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase))
            {
                token = token.Substring(7).Trim();
            }

            // A value that is empty after stripping, such as "token   ", adds no Authorization
            // header, and the requests go out without it.
            if (!string.IsNullOrWhiteSpace(token))
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("token", token);
            }
        }

        return http;
    }

    /// <summary>
    /// Carries the outcome of a GitHub download; Tag and AssetName are filled as soon as they are
    /// known, even on failure.
    /// </summary>
    private record DownloadResult(bool Success, string? Code, string? Message, string? Tag, string? AssetName, byte[]? DllBytes);
}
