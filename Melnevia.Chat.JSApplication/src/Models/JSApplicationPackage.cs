/*
 * Holds an application package's ids, name and files; each file reads its whole content from disk
 * when constructed, so an unreadable path makes construction throw.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.JSApplication.Models;

public class JSApplicationFile(string path)
{
    public string FileName { get; set; } = Path.GetFileName(path) ?? string.Empty;
    public string FilePath { get; set; } = path;
    public string FileContent { get; set; } = File.ReadAllText(path);
}

public class JSApplicationPackage : BasePayload
{
    public List<JSApplicationFile> Files { get; set; } = [];
    public required string ApplicationId { get; set; }
    public required string AuthorId { get; set; }

    public required string Name { get; set; }
}
