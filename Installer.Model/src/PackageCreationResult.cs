/*
 * Result of building a MelneviaPackage, plus the type-name and JSON-schema pair used for storage
 * definitions.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;

public class PackageCreationResult : BasePayloadWithError<MelneviaPackage>
{
}

public class StorageDefinitionInfo
{
    public string TypeName { get; set; } = string.Empty;
    public string JsonSchema { get; set; } = string.Empty;
}
