/*
 * Contract for mapping names to types and back, and for providing the JSON options
 * SerializationHelper uses.
 */
using System.Text.Json;

namespace Melnevia.Chat.Common;

public interface ITypeResolver
{
    Type? Resolve(string name);

    string GetTypeName(Type genericType);

    JsonSerializerOptions Options { get; }
}
