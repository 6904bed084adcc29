using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using NJsonSchema;
using NJsonSchema.CodeGeneration.CSharp;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.JSCommon;

public class ArgumentCreator :  IPocoCreator
{
    public string GetJsonSchema<T>()
    {
        return JsonSchema.FromType<T>().ToJson();
    }

    public string GetJsonSchema(Type type)
    {
        return JsonSchema.FromType(type).ToJson();
    }

    public async Task<Type> CreateTypeFromJsonSchema(string jsonSchema, string classNameSpace = "Melnevia.Chat", Type? addInheritanceType = null)
    {
        if (classNameSpace == null) throw new ArgumentNullException(nameof(classNameSpace));
        // The namespace is also interpolated into source code, so it is checked before any
        // generation. Spaces fail this check, so whitespace-only values are rejected here.
        ValidateNamespace(classNameSpace);
        JsonSchema schema = await JsonSchema.FromJsonAsync(jsonSchema);
        var lSchema = schema;
        CSharpGeneratorSettings lSettings = new CSharpGeneratorSettings
        {
            ClassStyle = CSharpClassStyle.Poco,
            GenerateOptionalPropertiesAsNullable = true,
            GenerateDefaultValues = false,
            GenerateJsonMethods = false,
            GenerateDataAnnotations = false,
            HandleReferences = false,
            ArrayType = "System.Collections.Generic.List",
            // Explicitly use Newtonsoft.Json to guarantee compatibility with .NET Core Newtonsoft.Json classes
            JsonLibrary = CSharpJsonLibrary.NewtonsoftJson
        };
        
        CSharpGenerator lGenerator = new CSharpGenerator(lSchema, lSettings);

        if (!string.IsNullOrWhiteSpace(classNameSpace))
        {
            // Only an empty namespace skips this step.
            lGenerator.Settings.Namespace = classNameSpace;
        }

        // Generate C# class definition
        string csharpCode = lGenerator.GenerateFile();
        // These confirm the resolved root name and supply a fallback name.
        var generatedTypes = lGenerator.GenerateTypes();

        // Resolve the class name the generator emits for the root schema
        string rootTypeName = lSettings.TypeNameGenerator.Generate(schema, string.Empty, Enumerable.Empty<string>());
        string? typeName = generatedTypes.Select(t => t.TypeName).FirstOrDefault(n => n == rootTypeName) ?? generatedTypes.FirstOrDefault()?.TypeName;

        Type generatedType = null;

        // Prepare any extra partial class inheritance code
        string extraInheritanceCode = CreateExtraInheritanceCode(classNameSpace, addInheritanceType, typeName);

        try
        {
            string assemblyName = "GeneratedAssembly";

            // Gather metadata (DLL) references
            List<MetadataReference> references = CreateMetadataReferences(addInheritanceType);

            // Parse C# source code into syntax tree
            var syntaxTrees = new List<SyntaxTree>();

            // The partial declaration is parsed separately and merges with the generated class. It
            // compiles only if the generated class is also partial and has the same name and
            // namespace.
            if (!string.IsNullOrWhiteSpace(extraInheritanceCode))
            {
                SyntaxTree inheritanceTree = CSharpSyntaxTree.ParseText(extraInheritanceCode);
                inheritanceTree = inheritanceTree.WithFilePath(typeName + "_Inheritance.cs");
                syntaxTrees.Add(inheritanceTree);
            }

            SyntaxTree generatedTree = CSharpSyntaxTree.ParseText(csharpCode);
            generatedTree = generatedTree.WithFilePath(typeName + ".cs");
            syntaxTrees.Add(generatedTree);
            // Define compilation options

            using (MemoryStream ms = CreateMemoryStream(assemblyName, references, syntaxTrees))
            {
                ms.Seek(0, SeekOrigin.Begin);
                // Matching is by simple name only, the name the generator gave the root class.
                generatedType = Assembly.Load(ms.ToArray()).GetTypes().FirstOrDefault(t => t.Name == typeName);
            }
        }
        catch (Exception e)
        {
            // Only failures inside this block are wrapped, including compilation errors. Schema
            // parsing, generation and name validation errors above it propagate unwrapped.
            throw new Exception("Failed to create type from JSON schema: " + e.Message, e);
        }

        return generatedType;
    }

    /// <summary>
    /// Validates that the namespace contains only letters, digits, underscores, and dots.
    /// Throws <see cref="ArgumentException"/> for any invalid characters to prevent injection.
    /// </summary>
    private void ValidateNamespace(string classNameSpace)
    {
        if (classNameSpace.Any(c => !char.IsLetterOrDigit(c) && c != '_' && c != '.'))
        {
            throw new ArgumentException($"Invalid namespace '{classNameSpace}'. Only letters, digits, underscores, and dots are allowed.");
        }
    }

    /// <summary>
    /// The caller owns the returned stream and must dispose it. It is returned only after a
    /// successful emit.
    /// </summary>
    private MemoryStream CreateMemoryStream(string assemblyName, List<MetadataReference> references,
        List<SyntaxTree> syntaxTrees)
    {
        MemoryStream ms = new MemoryStream();

        CSharpCompilationOptions options = new CSharpCompilationOptions(
            outputKind: OutputKind.DynamicallyLinkedLibrary
        );
        
        // Create compilation
        var compilation = CSharpCompilation.Create(
            assemblyName,
            syntaxTrees: syntaxTrees,
            references: references,
            options: options
        );

        // Emit compiled assembly into memory
        var result = compilation.Emit(ms);

        // Check for compilation errors
        if (!result.Success)
        {
            // Only errors and warnings promoted to errors are reported. Plain warnings never block
            // the load.
            var failures = result.Diagnostics
                .Where(d => d.IsWarningAsError || d.Severity == DiagnosticSeverity.Error)
                .Select(d => $"{d.Id}: {d.Location} {d.GetMessage()}");
        
            var errorReport = string.Join(Environment.NewLine, failures);
            throw new Exception("Compilation failed with errors: " + errorReport);
        }
        return ms;
    }

    private static string CreateExtraInheritanceCode(string classNameSpace, Type addInheritanceType, string? typeName)
    {
        if (addInheritanceType == null || string.IsNullOrWhiteSpace(typeName))
        {
            return string.Empty;
        }

        // The type name is interpolated into source code, so only a plain identifier may pass.
        // This blocks code smuggled in through the schema title.
        if (!SyntaxFacts.IsValidIdentifier(typeName))
        {
            throw new ArgumentException($"Invalid type name '{typeName}'.");
        }

        string inheritanceCode = $@"
namespace {classNameSpace}
{{

public partial class {typeName} : {addInheritanceType.FullName}
{{
}}

}}";
        return inheritanceCode;
    }

    private static List<MetadataReference> CreateMetadataReferences(Type addInheritanceType)
    {
        List<MetadataReference> references = new List<MetadataReference>();
        
        // Helper to safely load assemblies
        void LoadAssemblyData(Assembly asm)
        {
            // The fallback lookup below may find nothing.
            if (asm == null) return;
            
            // Only attempt to link assemblies that exist as physical files.
            if (!string.IsNullOrEmpty(asm.Location)) {
                references.Add(MetadataReference.CreateFromFile(asm.Location));
            }
        }

        // Base runtime references: Explicitly target the exact .NET 10, Newtonsoft, and NJsonSchema core assemblies
        LoadAssemblyData(typeof(object).Assembly); // System.Private.CoreLib
        LoadAssemblyData(typeof(System.Attribute).Assembly); // System.Runtime
        LoadAssemblyData(typeof(System.Runtime.CompilerServices.CompilationRelaxationsAttribute).Assembly);
        LoadAssemblyData(typeof(System.Collections.Generic.List<>).Assembly); // System.Collections
        LoadAssemblyData(typeof(Newtonsoft.Json.JsonConverter<>).Assembly); // Newtonsoft.Json
        LoadAssemblyData(typeof(System.Enum).Assembly); // System.Private.CoreLib (for Enums)

        // The base type's assembly must be referenced, or the inheritance declaration cannot be
        // compiled.
        if (addInheritanceType != null) LoadAssemblyData(addInheritanceType.Assembly);

        // Force the System.Runtime facade into the compilation. 
        // Newtonsoft.Json assemblies map to System.Runtime.dll at runtime, so the Roslyn compiler MUST have it.
        try {
            LoadAssemblyData(Assembly.Load("System.Runtime"));
        } catch {
            // Ignore if not easily loadable, it might be handled by CSharpCompilation anyway or already loaded
            LoadAssemblyData(AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "System.Runtime"));
        }

        return references;
    }
}
