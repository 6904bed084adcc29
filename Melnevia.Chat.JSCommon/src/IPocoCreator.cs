namespace Melnevia.Chat.JSCommon;

/// <summary>
/// Defines methods for generating JSON schema representations and creating types from JSON schema at runtime.
/// </summary>
/// <remarks>Implementations of this interface enable scenarios such as dynamic code generation, schema-based
/// validation, or interoperability between .NET types and JSON documents. All methods may throw exceptions if invalid
/// schema or type information is provided. Thread safety and supported frameworks depend on the specific
/// implementation.</remarks>
public interface IPocoCreator
{
    /// <summary>
    /// Gets the JSON schema for the specified type.
    /// </summary>
    /// <typeparam name="T">The type for which to retrieve the JSON schema.</typeparam>
    /// <returns>A string containing the JSON schema that describes the structure of type <typeparamref name="T"/>.</returns>
    string GetJsonSchema<T>();

    /// <summary>
    /// Gets the JSON schema that describes the specified type.
    /// </summary>
    /// <param name="type">The type for which to generate the JSON schema. Cannot be null.</param>
    /// <returns>A string containing the JSON schema that represents the structure of the specified type.</returns>
    string GetJsonSchema(Type type);

    /// <summary>
    /// Generates a runtime type based on the provided JSON schema, optionally extending a specified base type.
    /// </summary>
    /// <remarks>This method enables dynamic type creation for scenarios such as serialization, deserialization,
    /// or code generation based on external schema definitions. Thread safety and support for specific frameworks
    /// depend on the implementation.</remarks>
    /// <param name="jsonSchema">A string containing the JSON schema that defines the structure, properties, and validation rules for the type to
    /// be generated.</param>
    /// <param name="classNameSpace">The namespace to be used for the generated type. If not specified, the default namespace is used.</param>
    /// <param name="addInheritanceType">An optional base type from which the generated type should inherit. Specify null to not inherit from any base type.</param>
    /// <returns>A Task that resolves to the generated Type, or null if no valid type could be created from the schema.</returns>
    Task<Type?> CreateTypeFromJsonSchema(string jsonSchema,
        string classNameSpace = "Melnevia.Chat.JSCommon",
        Type? addInheritanceType = null);
}
