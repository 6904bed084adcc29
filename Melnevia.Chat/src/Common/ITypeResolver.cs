/*
 * Maps type names to types and back, and supplies the JSON serializer options to use.
 */
using System;
using System.Collections.Concurrent;
using System.Text.Json;

namespace Melnevia.Chat.Common;

public interface ITypeResolver
{
    Type Resolve(string name);
    string GetTypeName(Type genericType);
    JsonSerializerOptions Options { get; }
}
