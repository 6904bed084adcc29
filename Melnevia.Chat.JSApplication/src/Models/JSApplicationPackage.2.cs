/*
 * Payload describing an application package: its identifiers, display name and script files.
 * Injection uses the files, and the identifiers form the wrapper's local id.
 */
using System.Collections.Generic;
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.JSApplication.Models;

public class JSApplicationPackage : BasePayload
{
    public required string ApplicationId { get; set; }
    public required string AuthorId { get; set; }
    public required string Name { get; set; }
    public List<JSApplicationFile> Files { get; set; } = new List<JSApplicationFile>();
}
