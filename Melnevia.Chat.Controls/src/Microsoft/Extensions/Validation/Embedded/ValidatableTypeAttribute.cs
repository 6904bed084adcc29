/*
 * Memberless marker attribute, internal to this assembly, applicable to classes only.
 */
namespace Microsoft.Extensions.Validation.Embedded;

[AttributeUsage(AttributeTargets.Class)]
internal sealed class ValidatableTypeAttribute : System.Attribute {}
