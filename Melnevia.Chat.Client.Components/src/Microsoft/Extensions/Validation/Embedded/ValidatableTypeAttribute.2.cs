/*
 * Defines an internal, sealed marker attribute, usable on classes only, with no members. Its two
 * SuppressMessage attributes silence the IL2026 trimming and IL3050 AOT analyzer warnings for the
 * type.
 */
using System.Diagnostics.CodeAnalysis;

namespace Microsoft.Extensions.Validation.Embedded
{
    [SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Builder methods in this assembly are rewritten by the validation generator before runtime; serializer helper code is not used in the embedded execution path.")]
    [SuppressMessage("AOT", "IL3050", Justification = "Builder methods in this assembly are rewritten by the validation generator before runtime; serializer helper code is not used in the embedded execution path.")]
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class ValidatableTypeAttribute() : Attribute;
}
