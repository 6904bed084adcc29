/*
 * Names an app by id and name, and flags whether a user installed it.
 */
namespace Installer.Model;
public class ApplicationInfo
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool InstalledByUser { get; set; } = false;
}
