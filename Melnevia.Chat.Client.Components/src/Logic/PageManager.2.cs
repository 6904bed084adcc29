using System.Reflection;

namespace Melnevia.Chat.Client.Components.Logic;

/// <summary> used to get reference to this to enable possible replacing of Pages with user defined component types.</summary>
public class PageManager
{
    /// <summary>
    /// Null means the default pages are used and no user component replaces them.
    /// </summary>
    public Type? CustomComponent { get; private set; }
    private readonly List<Assembly> _pagesLookupAssemblies = new List<Assembly>();

    public PageManager(Assembly appAssembly, List<Assembly> pagesLookupAssemblies, Type? component = null)
    {
        AppAssembly = appAssembly;
        // The caller's list is stored as it is, not copied, so later changes to it show through.
        _pagesLookupAssemblies = pagesLookupAssemblies;
        CustomComponent = component;
    }

    public Assembly AppAssembly { get; }
    
    public IEnumerable<Assembly> PagesLookupAssemblies()
    {
        return _pagesLookupAssemblies;
    }
}
