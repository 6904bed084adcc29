/*
 * Holds the page discovery settings: the main app assembly, extra assemblies to search, and an
 * optional custom component type, all set at construction.
 */
using System.Reflection;

namespace Melnevia.Chat.Client.Components.Logic;

public class PageManager
{
    private readonly List<Assembly> _pagesLookupAssemblies = new();
    public PageManager(Assembly appAssembly, List<Assembly> pagesLookupAssemblies, Type? component = null)
    {
        AppAssembly = appAssembly;
        // Stores the caller's list reference, so later changes made to that list show up here.
        _pagesLookupAssemblies = pagesLookupAssemblies;
        CustomComponent = component;
    }

    public Type? CustomComponent { get; private set; }



    public Assembly AppAssembly { get; }
    public IEnumerable<Assembly> PagesLookupAssemblies()
    {
        return _pagesLookupAssemblies;
    }
}
