/*
 * Marker attribute, usable once per class, declaring no members.
 */
namespace Microsoft.Extensions.Validation.Embedded;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
internal sealed class ValidatableTypeAttribute : Attribute
{
}
