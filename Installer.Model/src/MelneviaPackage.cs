using Melnevia.Chat.Abstraction.Base;

namespace Installer.Model;

/// <summary>
/// Only one member exists, so the zero value BinaryCSharp is also the default.
/// </summary>
public enum PackageType
{
    BinaryCSharp,
    // Name the installer uses for a package holding an app's DLL.
    App = BinaryCSharp,
}

public class MelneviaPackage : BasePayloadEntity
{
    public MelneviaPackage()
    {
        // Every construction assigns a fresh GUID string as Id.
        Id = Guid.NewGuid().ToString();
    }

    public PackageType Type { get; set; }
    public List<DataFile> Files { get; set; } = new();
}
