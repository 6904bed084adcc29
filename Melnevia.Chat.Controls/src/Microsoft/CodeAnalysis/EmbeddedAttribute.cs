/*
 * Memberless attribute, internal to this assembly, that can mark assemblies, modules, classes,
 * structs, enums, interfaces or delegates.
 */
namespace Microsoft.CodeAnalysis;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate)]
internal sealed class EmbeddedAttribute : System.Attribute;
