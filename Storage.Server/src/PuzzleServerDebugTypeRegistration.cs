/*
 * Builds a debug package description for one fixed app id and registers it with the given
 * registry. A client App is initialized with stub platform services, where only serialization
 * works, and its name and storage definitions are then copied into the package.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Text.Json;
using Installer.Model;
using Microsoft.Extensions.Logging;
using Puzzle.Client;
using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base;
using Melnevia.Chat.JSCommon;

namespace Storage.Server;

public static class PuzzleServerDebugTypeRegistration
{
    public const string PuzzleAppId = "_vVd5S559lBRSZ15Cya4g";

    public static async Task RegisterAsync(IAppTypeRegistry registry)
    {
        Puzzle.Client.App app = new(null!);
        // Awaited before the package is built, so Name and the storage definitions are read only
        // after initialization finishes.
        await app.Init(PuzzleAppId, new DebugPlatformServices());

        PackageApplicationInfo package = new()
        {
            Id = PuzzleAppId,
            Name = app.Name,
            StorageDefinitions = app.GetStorageDefinitions()
                .Select(d => new StorageDefinitionInfo
                {
                    TypeName = d.TypeName,
                    JsonSchema = d.JsonSchema,
                })
                .ToList(),
        };

        await registry.RegisterPackageForDebugAsync(package);
    }

    /// <summary>
    /// Reading either of the other two properties throws NotSupportedException, so any use of them
    /// during Init fails the whole registration.
    /// </summary>
    private sealed class DebugPlatformServices : IPlatformServices
    {
        public IEnveloperService EnveloperService => throw new NotSupportedException(
            "Debug-only stub; not needed for storage type registration.");
        public IClientActionHelper ActionHelperService => throw new NotSupportedException(
            "Debug-only stub; not needed for storage type registration.");
        public ISerializationService SerializationService { get; } = new DebugSerializationService();
    }

    private sealed class DebugSerializationService : ISerializationService
    {
        /// <summary>
        /// One ArgumentCreator per service instance produces every schema that GetJsonSchema
        /// returns.
        /// </summary>
        private readonly ArgumentCreator _creator = new();
        public string GetJsonSchema<T>() => _creator.GetJsonSchema<T>();
    }
}
