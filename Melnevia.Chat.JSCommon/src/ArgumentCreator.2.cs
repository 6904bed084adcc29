/*
 * Turns a JSON schema into a runtime .NET type, and a type back into a schema.
 * CreateTypeFromJsonSchema checks the namespace and has NJsonSchema write POCO C# source. When a
 * base type is given it adds a partial declaration, compiles everything in memory with Roslyn
 * against the references from CreateMetadataReferences, loads the emitted bytes as an assembly and
 * picks the type by name. The GetJsonSchema overloads serialize the schema NJsonSchema derives
 * from a type. Nothing is kept between calls; each call builds its own compilation and assembly.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using NJsonSchema;
using NJsonSchema.CodeGeneration.CSharp;
using System.Collections.Immutable;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Melnevia.Chat.JSCommon;

/// <summary>
/// Provides functionality for creating types from JSON schema and retrieving JSON schema representations of types.
/// </summary>
/// <remarks>Use this class to generate strongly-typed .NET classes from JSON schema definitions, or to obtain
/// the JSON schema for a given type. This is useful for scenarios such as dynamic code generation, schema-driven
/// serialization, or interoperability between .NET and other systems using JSON schema. All generated types are
/// produced at runtime and can optionally inherit from a specified base type.</remarks>
public class ArgumentCreator : IPocoCreator
{
    /// <inheritdoc/>
    public string GetJsonSchema<T>()
    {
        var jsonSchema = JsonSchema.FromType<T>();
        return jsonSchema.ToJson();
    }

    /// <inheritdoc/>
    public string GetJsonSchema(Type type)
    {
        var jsonSchema = JsonSchema.FromType(type);
        return jsonSchema.ToJson();
    }

    /// <inheritdoc/>
    public async Task<Type?> CreateTypeFromJsonSchema(string jsonSchema, string classNameSpace = "Melnevia.Chat", Type? addInheritanceType = null)
    {
        // A null namespace throws, but an empty or whitespace one passes ValidateNamespace,
        // because Any over no characters is false, and then leaves the generator's own namespace
        // setting in place.
        if (classNameSpace == null)
            throw new ArgumentNullException(nameof(classNameSpace));

        ValidateNamespace(classNameSpace);

        JsonSchema schemaJson = await JsonSchema.FromJsonAsync(jsonSchema);
        var schema = schemaJson;
        var settings = new CSharpGeneratorSettings
        {
            ClassStyle = CSharpClassStyle.Poco,
            GenerateOptionalPropertiesAsNullable = true,
            GenerateDefaultValues = false,
            GenerateDataAnnotations = false,
            GenerateJsonMethods = false,
            HandleReferences = false,
            ArrayType = "System.Collections.Generic.List",
            JsonLibrary = CSharpJsonLibrary.NewtonsoftJson
        };
        var generator = new CSharpGenerator(schema, settings);
        if (!string.IsNullOrWhiteSpace(classNameSpace))
        {
            generator.Settings.Namespace = classNameSpace;
        }
        var code = generator.GenerateFile();
        var types = generator.GenerateTypes();
        // The schema title wins, so a schema titled Order yields Order; without a title the first
        // generated type's name is used, and the result may still be null.
        string typeName = schemaJson.Title ?? types.FirstOrDefault()?.TypeName;
        // Built before the try block so the catch can include this text in its message.
        var extendedInheritance = CreateExtraInheritanceCode(classNameSpace, addInheritanceType, typeName);
        try
        {

            var syntaxTrees = new List<SyntaxTree>();
            const string assemblyName = "GeneratedAssembly";
            List<MetadataReference> references = CreateMetadataReferences(addInheritanceType);

            if (!string.IsNullOrWhiteSpace(extendedInheritance))
            {
                // This tree only merges with the generated class if both end up as partial
                // declarations of the same name in the same namespace.
                var extendedTree = CSharpSyntaxTree.ParseText(extendedInheritance).WithFilePath(typeName + "_Inheritance.cs");
                syntaxTrees.Add(extendedTree);
            }

            var codeTree = CSharpSyntaxTree.ParseText(code).WithFilePath(typeName + ".cs");
            syntaxTrees.Add(codeTree);
            using (var outputStream = CreateMemoryStream(assemblyName, references, syntaxTrees))
            {
                outputStream.Seek(0, SeekOrigin.Begin);
                var assembly = System.Reflection.Assembly.Load(outputStream.ToArray());
                // Matching is on the simple name, so a null or unmatched name makes the method
                // return null instead of throwing.
                var generatedType = assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
                return generatedType;
            }

        }
        catch (Exception ex)
        {
            // Every failure, including compiler errors raised by CreateMemoryStream, is rewrapped
            // with the inheritance code, the generated code and the input schema appended for
            // diagnosis.
            throw new Exception($"Failed to create type from JSON schema: {ex.Message}{Environment.NewLine}///---------code start schema---------///{Environment.NewLine}{extendedInheritance}{Environment.NewLine}{Environment.NewLine}{code}{Environment.NewLine}///---------code end schema---------///{Environment.NewLine}///---------json schema start---------///{Environment.NewLine}{jsonSchema}///---------json schema end---------///", ex);
        }

    }

    private void ValidateNamespace(string classNameSpace)
    {
        // For example "My.App_1" passes, while "My-App" or "My App" throws.
        if (classNameSpace.Any(c => !char.IsLetterOrDigit(c) && c != '_' && c != '.'))
            throw new ArgumentException($"Invalid namespace '{classNameSpace}'. Only letters, digits, underscores, and dots are allowed.");
    }

    private MemoryStream CreateMemoryStream(string assemblyName, List<MetadataReference> references, List<SyntaxTree> syntaxTrees)
    {

        MemoryStream outputStream = new MemoryStream();

        var compilation = CSharpCompilation.Create(assemblyName, syntaxTrees: syntaxTrees, references: references,
            options:
            new CSharpCompilationOptions(Microsoft.CodeAnalysis.OutputKind.DynamicallyLinkedLibrary)
        );

        // Emit reports problems in the result instead of throwing, so success must be checked
        // explicitly.
        var result = compilation.Emit(outputStream);

        if (!result.Success)
        {
            // Only errors and warnings promoted to errors are listed, each as id, location and
            // message.
            var errors = result.Diagnostics
                .Where(d => d.IsWarningAsError || d.Severity == DiagnosticSeverity.Error).Select(d => $"{d.Id}: {d.Location} {d.GetMessage()}");

            var errorText = string.Join(Environment.NewLine, errors);
            throw new Exception($"Compilation failed with errors:{System.Environment.NewLine}{errorText}");
        }

        // The stream is left positioned at its end, so the caller has to seek to the start before
        // reading, and it is responsible for disposing it.
        return outputStream;
    }

    private static string CreateExtraInheritanceCode(string classNameSpace, Type? addInheritanceType, string typeName)
    {
        // An empty result tells the caller not to add an inheritance syntax tree.
        if (addInheritanceType == null || string.IsNullOrWhiteSpace(typeName))
            return string.Empty;
        // The name is pasted straight into source text, so a title such as "Order Item" is
        // rejected here instead of failing later during compilation.
        if (!SyntaxFacts.IsValidIdentifier(typeName))
            throw new ArgumentException($"Invalid type name '{typeName}'. The schema title must be a valid C# identifier.");
        return $@"
namespace {classNameSpace}
{{

public partial class {typeName} : {addInheritanceType.FullName}
{{
}}

}}";
    }

    private static List<MetadataReference> CreateMetadataReferences(Type? addInheritanceType)
    {
        var references = new List<MetadataReference>();
        // Assemblies without a file location, such as ones loaded from bytes, are skipped, because
        // a file reference needs a path on disk.
        void AddRef(Assembly? asm)
        {
            if (asm == null || string.IsNullOrEmpty(asm.Location)) return;
            references.Add(MetadataReference.CreateFromFile(asm.Location));
        }

        AddRef(typeof(object).Assembly); // System.Private.CoreLib
        AddRef(typeof(Attribute).Assembly);
        AddRef(typeof(CompilationRelaxationsAttribute).Assembly);
        AddRef(typeof(List<>).Assembly); // System.Collections
        AddRef(typeof(Newtonsoft.Json.JsonConverter<>).Assembly);
        AddRef(typeof(Enum).Assembly);
        // The base type's assembly must be referenced, or the compiler cannot resolve the base
        // class named in the partial declaration.
        if (addInheritanceType != null) AddRef(addInheritanceType.Assembly);

        // try to load System.Runtime by name, falling back to the already loaded assembly
        try { AddRef(Assembly.Load("System.Runtime")); } catch { AddRef(AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "System.Runtime")); }
        return references;
    }
}
