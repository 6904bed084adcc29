/*
 * Declares an empty payload type that adds nothing to BasePayload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Diagnostics;

public class DiagnosticsInfo : BasePayload;
