/*
 * Named file whose bytes travel as a Base64 string; both properties start null.
 */
namespace Installer.Model;

public class DataFile
{
    public string Name { get; set; }
    public string ContentBase64 { get; set; }
}
