using System.Collections.Concurrent;

namespace Melnevia.Chat.Abstraction.Client;

public interface IPocoCreator
{
    /// <summary>
    /// The namespace defaults to Melnevia.Chat.JSCommon and the inheritance type to null.
    /// </summary>
    Task<Type> CreateTypeFromJsonSchema(string jsonSchema,
        string classNameSpace = "Melnevia.Chat.JSCommon",
        Type addInheritanceType = null);

    string GetJsonSchema<T>();
    string GetJsonSchema(Type type);
}
