/*
 * Metadata about the app a package holds: its identity, whether it is a utility, and the names of
 * what it offers, with storage definitions given as type names paired with JSON schemas. Every
 * list starts empty rather than null.
 */
using System.Collections.Generic;

namespace Installer.Model;

public class PackageApplicationInfo
{
    public string TypeName { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Id { get; set; } = string.Empty;
    public bool IsUtility { get; set; } = false;
    public List<string> Actions { get; set; } = new List<string>();
    public List<string> Controls { get; set; } = new List<string>();
    public List<StorageDefinitionInfo> StorageDefinitions { get; set; } = new List<StorageDefinitionInfo>();
    public List<string> FeedDefinitions { get; set; } = new List<string>();
}
