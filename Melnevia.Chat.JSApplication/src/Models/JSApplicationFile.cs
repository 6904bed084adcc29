/*
 * Holds one package file's name, path and text. The constructor reads the whole file at once, so a
 * missing or unreadable path throws there.
 */
using System.IO;

namespace Melnevia.Chat.JSApplication.Models;

public class JSApplicationFile
{
    public JSApplicationFile(string path)
    {
        this.FilePath = path;
        this.FileName = Path.GetFileName(path) ?? string.Empty;
        this.FileContent = File.ReadAllText(path);
    }

    public string FileName { get;  set; } = string.Empty;
    public string FilePath { get;  set; } = string.Empty;
    public string FileContent { get; set; } = string.Empty;
}
