/*
 * Builds runtime types from JSON schema text and produces schema strings for existing types, given
 * either generically or as a Type.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IPocoCreator
{
    Task<Type> CreateTypeFromJsonSchema(string jsonSchema,
        string classNameSpace = "Melnevia.Chat.JSCommon",
        Type? addInheritanceType = null);

    string GetJsonSchema<T>();
    string GetJsonSchema(Type type);
}
