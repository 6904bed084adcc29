/*
 * Turns a JavaScript application package into a registered set of callable actions.
 * `CreateAppInGui` builds a `JSApplicationWrapper` and awaits `InitInGUI`, which injects the
 * package's .js files into the engine's sandbox and reads the manifest of module 'main'. From that
 * manifest it builds runtime payload types out of the manifest's JSON schemas, then registers one
 * `JSApplicationAction` per manifest action. Each action call injects the scripts again, then
 * invokes its function through a generic `CallMethod<T>` chosen by reflection. Actions exist only
 * after `InitInGUI` has finished.
 */
using System.Reflection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Common;
using Melnevia.Chat.JSApplication.Models;
using Melnevia.Chat.JSCommon;

namespace Melnevia.Chat.JSApplication;

public class JSApplicationManagerApp : BaseThinClientApp {
    public JSApplicationManagerApp()
        : base(new StaticTranslator()) {

    }

    /// <summary>
    /// Returns the wrapper only after its actions are registered; any exception from initialization
    /// reaches the caller instead.
    /// </summary>
    public async Task<JSApplicationWrapper> CreateAppInGui(IJSEngineProvider provider, JSApplicationPackage package) {
       var app = new JSApplicationWrapper(package);
       await app.InitInGUI(provider);
       return app;
    }
}

/// <summary>
/// One manifest action entry; the two type names are matched against the names of the types
/// generated from the manifest's payload schemas.
/// </summary>
public class JSAction
{
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;

    public string FunctionName { get; set; } = string.Empty;

    public string ResultTypeName { get; set; } = string.Empty;
    public string ArgumentTypeName { get; set; } = string.Empty;
}

public class JSManifest {
    public List<JSAction> Actions { get; set; } = [];
    public string  description { get; set; } = string.Empty;
    public List<object> PayloadTypes { get; set; } = [];
}

public class JSApplicationAction : ApplicationAction<IThinClientContext> {
    private readonly IJSEngineProvider provider;
    private readonly JSApplicationWrapper jSApplicationWrapper;
    /// <summary>
    /// Name of the function called inside module 'main'.
    /// </summary>
    private string functionName;

    public JSApplicationAction(IJSEngineProvider provider, string name, string description, string functionName,
        JSApplicationWrapper jSApplicationWrapper,
        Type? argumentType = null, Type? resultTypeName = null)
        : base(name) {
        Name = name;
        this.provider = provider;
        Description = description;
        ArgumentType = argumentType;
        ResultTypeName = resultTypeName;
        this.jSApplicationWrapper = jSApplicationWrapper;
        this.functionName = functionName;
    }

    public string Description { get; }
    public Type? ArgumentType { get; }
    public Type? ResultTypeName { get; }

    /// <summary>
    /// Fails if no engine is available, injects the package scripts and reads the manifest again,
    /// then calls the function; failures in either stage are wrapped in `MelneviaException`.
    /// </summary>
    public override async Task<IPayload> Call(IThinClientContext context, IPayload? args) {
        var engine = provider.GetEngine();
        if (engine == null) {
            throw new MelneviaException("JavaScript engine is not available");
        }

        try {
            await jSApplicationWrapper.InitInGUIScripts(provider);
        }
        catch (Exception e) {
            throw new MelneviaException("Failed to initialize JavaScript application", e);
        }
        try {
            // The result type is only known as a `Type` at runtime, so `CallMethod<T>` is closed
            // by reflection, with `BasePayload` used when no result type was matched; a type
            // breaking the `IPayload`/`new()` constraint makes this throw and get wrapped below.
            var task =  GetType().GetMethod("CallMethod",  BindingFlags.Public | BindingFlags.Instance)!.MakeGenericMethod(ResultTypeName ?? typeof(BasePayload)) ;

            // A null argument becomes an empty `BasePayload`.
            var argum  = args ?? new BasePayload();
            // `Invoke` returns the `Task<T>` as object; `dynamic` lets it be awaited and the
            // result returned as `IPayload`.
            dynamic rs = task.Invoke(this, [engine, argum]);
            var res = await rs;
            return res;

        } catch(Exception e) {
            throw new MelneviaException($"Failed to invoke JavaScript function '{Name}'", e);
        }
    }

    public async Task<T> CallMethod<T>(IJSEngine engine, IPayload args) where T : IPayload, new() {
        Console.WriteLine(
            $"Calling method '{functionName}' with args: {args?.ToString() ?? "null"} and result type: {typeof(T).Name}");
        return await engine.CallMethod<T>("main", functionName, args);
    }
}

public class JSApplicationWrapper : BaseThinClientApp {

    string _name;
    public readonly JSApplicationPackage Package;
    public override string Name {
        get { return _name;}
    }

    /// <summary>
    /// For example, `AuthorId` "a" and `ApplicationId` "b" give "a_-_b".
    /// </summary>
    public string GenerateLocalId() {
        return $"{Package.AuthorId}_-_{Package.ApplicationId}";
    }

    public JSApplicationWrapper(JSApplicationPackage package) : base(new StaticTranslator()) {
        Package = package;
        _name = package.Name;
    }


    public async Task InitInGUI(IJSEngineProvider provoder) {
        var result = await InitInGUIScripts(provoder);

        var payloadTypes = new List<Type>();

        // Each non-null schema entry is serialized back to JSON and compiled into a type deriving
        // from `BasePayload`; a null entry or a failed conversion aborts before any action is
        // registered.
        foreach (var type in result.PayloadTypes ?? []) {
            if (type is {} ty)
            {
                try {
                    var js = new ArgumentCreator();
                    var schema = typeof(BasePayload);
                    var result2 = await js.CreateTypeFromJsonSchema(SerializationHelper.Serialize(ty), Package.Name, schema);
                    payloadTypes.Add(result2);
                }
                catch (Exception e) {
                    throw new MelneviaException($"Failed to create type from JSON schema: {e.Message}", e);
                }
            }
            else {
                throw new MelneviaException("Payload type is not a valid JSON schema");
            }
        }

        // A missing name aborts initialization, while a missing description gets a default text.
        foreach (var action in result.Actions) {
            if (string.IsNullOrEmpty(action.Name)) {
                throw new MelneviaException("Action name cannot be null or empty");
            }

            if (string.IsNullOrEmpty(action.Description)) {
                action.Description = "No description provided";
            }

            if (action.FunctionName == null!) {
                throw new MelneviaException($"Action '{action.Name}' does not have a valid execute function");
            }

            Type? resultType = null;
            // Matching is by simple type name with the first match winning; no match leaves the
            // type null, so calls fall back to `BasePayload`.
            if (action.ResultTypeName != null) {
                foreach (var type in payloadTypes) {
                    if (type.Name == action.ResultTypeName) {
                        resultType = type;
                        break;
                    }
                }
            }
            Type? argumType = null;
            if (action.ArgumentTypeName != null) {
                foreach (var type in payloadTypes) {
                    if (type.Name == action.ArgumentTypeName) {
                        argumType = type;
                        break;
                    }
                }
            }


            // The provider and this wrapper are passed so that each call can inject the scripts
            // again.
            AddApplicationAction(new JSApplicationAction(provoder, action.Name, action.Description,  action.FunctionName ,this, argumType, resultType));
        }
    }

    /// <summary>
    /// Throws if the provider has no engine or the package has no files, then returns the
    /// deserialized manifest.
    /// </summary>
    public async Task<JSManifest> InitInGUIScripts(IJSEngineProvider provoder) {
        var engine = provoder.GetEngine();
        if (engine is null) {
            throw new ArgumentNullException(nameof(engine), "JavaScript engine cannot be null");
        }

        if (Package?.Files == null || !Package.Files.Any()) {
            throw new InvalidOperationException("No files to install in the package");
        }


        // Load and inject all files
        foreach (var file in Package.Files) {
            // Files without content or not ending in ".js" are skipped.
            if (!string.IsNullOrEmpty(file.FileContent) && file.FileName.EndsWith(".js")) {
                try {
                    // The module name is the file name with ".js" removed, e.g. "main.js" gives
                    // "main", the name the manifest script and `CallMethod` use.
                    await engine.InjectPredefinedModuleInSandbox(file.FileName.Replace(".js", ""),
                        file.FileContent);
                }
                catch (Exception e) {
                    throw new MelneviaException($"Failed to inject JavaScript from file '{file.FileName}': {e.Message}",
                        e);
                }
            }
        }

        // Reads the `manifest` value exported by module 'main' and deserializes it as a
        // `JSManifest`.
        var manifestInit = await engine.EvaluateInSandbox<JSManifest>(
            """
                        const m = window.modules['main'];

                        // this is result pas to invoke:
                        m.manifest
                    """
            ,
            true);


        if (manifestInit == null) {
            throw new MelneviaException("Manifest does not contain any actions");
        }

        return manifestInit;
    }
}
