/*
 * Turns a JavaScript application package into an application whose actions call into script code.
 * InitInGUIScripts injects each non-empty .js file as a sandbox module and evaluates
 * window.modules['main'].manifest into a JSManifest. InitInGUI compiles each manifest payload
 * schema into a runtime type derived from BasePayload. It then registers one JSApplicationAction
 * per manifest action, resolving argument and result type names against those generated types.
 * Actions exist only after InitInGUI has run, and each action calls InitInGUIScripts again when it
 * is invoked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Common;
using Melnevia.Chat.JSApplication.Models;
using Melnevia.Chat.JSCommon;
using static Melnevia.Chat.JSCommon.ArgumentCreator;

namespace Melnevia.Chat.JSApplication;

public class JSApplicationWrapper : Melnevia.Chat.Base.BaseThinClientApp
{
    public JSApplicationWrapper(JSApplicationPackage package) : base(new StaticTranslator())
    {
        this.Package = package;
        this._name = package.Name;
    }

    private string _name;
    public readonly JSApplicationPackage Package;

    public override string Name => _name;

    public string GenerateLocalId()
    {
        // For example, AuthorId "a" and ApplicationId "x" give "a_-_x".
        return Package.AuthorId + "_-_" + Package.ApplicationId;
    }

    public async Task InitInGUI(Melnevia.Chat.Abstraction.Client.IJSEngineProvider provoder)
    {

        var result = await InitInGUIScripts(provoder);

        List<Type> payloadTypes = new List<Type>();
        if (result.PayloadTypes != null)
        {
            foreach (var type in result.PayloadTypes)
            {
                // A single null schema entry aborts the whole initialization, before any action is
                // registered.
                if (type != null)
                {
                    var schema = type;
                    try
                    {
                        var argumentCreator = new Melnevia.Chat.JSCommon.ArgumentCreator();
                        // The schema object is serialized back to JSON text for the type
                        // generator; the generated type's Name is what action type names are
                        // compared against.
                        var generatedType = await argumentCreator.CreateTypeFromJsonSchema(Common.SerializationHelper.Serialize(schema), Package.Name, typeof(Abstraction.Base.BasePayload));
                        payloadTypes.Add(generatedType);
                    }
                    catch (Exception ex)
                    {
                        throw new Melnevia.Chat.Abstraction.Exceptions.MelneviaException("Failed to create type from JSON schema: " + ex.Message, ex);
                    }
                }
                else
                {

                    throw new Melnevia.Chat.Abstraction.Exceptions.MelneviaException("Payload type is not a valid JSON schema");
                }
            }
        }

        foreach (var action in result.Actions)
        {
            if (string.IsNullOrEmpty(action.Name))
            {
                throw new Abstraction.Exceptions.MelneviaException("Action name cannot be null or empty");
            }
            if (string.IsNullOrEmpty(action.Description))
            {
                // This fills in the manifest object itself, and the default is then passed to the
                // action.
                action.Description = "No description provided";
            }
            // Only null is rejected here; an empty function name still creates an action.
            if (action.FunctionName == null)
            {
                throw new Abstraction.Exceptions.MelneviaException($"Action '{action.Name}' does not have a valid execute function");
            }

            // The first generated type with a matching Name wins; with no match this stays null
            // and Call falls back to BasePayload.
            Type resultType = null;
            if (action.ResultTypeName != null)
            {
                foreach (var type in payloadTypes)
                {
                    if (type.Name == action.ResultTypeName)
                    {
                        resultType = type;
                        break;
                    }
                }
            }
            Type argumentType = null;
            if (action.ArgumentTypeName != null)
            {
                foreach (var type in payloadTypes)
                {
                    if (type.Name == action.ArgumentTypeName)
                    {
                        argumentType = type;
                        break;
                    }
                }
            }

            this.AddApplicationAction(new JSApplicationAction(provoder, action.Name, action.Description, action.FunctionName, this, argumentType, resultType));
        }
    }
    public async Task<JSManifest> InitInGUIScripts(Melnevia.Chat.Abstraction.Client.IJSEngineProvider provoder)
    {
        var engine = provoder.GetEngine();
        if (engine == null)
        {
            throw new ArgumentNullException(nameof(engine), "JavaScript engine cannot be null");
        }

        if (Package?.Files == null || !Package.Files.Any())
        {
            throw new InvalidOperationException("No files to install in the package");
        }

        foreach (var file in Package.Files)
        {
            // Empty files are skipped, even when they are .js files.
            if (string.IsNullOrEmpty(file.FileContent))
            {
                continue;
            }
            if (file.FileName.EndsWith(".js"))
            {
                try
                {
                    // Replace strips every ".js" occurrence, not just the suffix: "main.js"
                    // becomes "main", but "my.jsx.js" becomes "myx". The package therefore needs a
                    // main.js for the manifest read below.
                    await engine.InjectPredefinedModuleInSandbox(file.FileName.Replace(".js", ""), file.FileContent);
                }
                catch (Exception ex)
                {
                    throw new Melnevia.Chat.Abstraction.Exceptions.MelneviaException($"Failed to inject JavaScript from file '{file.FileName}': {ex.Message}", ex);
                }
            }
        }

        var result = await engine.EvaluateInSandbox<JSManifest>(@"
            const m = window.modules['main'];

            // this is result pas to invoke:
            m.manifest
        ", true);
        // Only a null manifest is rejected; a manifest with an empty action list passes.
        if (result == null)
        {
            throw new Abstraction.Exceptions.MelneviaException("Manifest does not contain any actions");
        }
        return result;

    }
}
