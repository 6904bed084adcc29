/*
 * Registry of control definitions, seeded from those injected at construction. Apps add theirs
 * through RegisterControls, which skips any definition equal to one already stored.
 * GetControlsShowing yields those whose Shows accepts a given type.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.Logic;

public class ControlService: IControlService
{
    private readonly IList<IControlDefinition> _definitions;

    public ControlService(IEnumerable<IControlDefinition> definitions)
    {
        // Copies into a list so that RegisterControls can append to it.
        _definitions = definitions.ToList();
    }

    /// <summary>
    /// Evaluated lazily, so the filter runs against the list as it is when the caller enumerates.
    /// </summary>
    public IEnumerable<IControlDefinition> GetControlsShowing(Type controlType)
    {
        foreach (var definition in _definitions)
        {
            if (definition.Shows(controlType))
            {
                yield return definition;
            }
        }
    }
    public void RegisterControls(IApp applicationInstance)
    {
        foreach (var controlDefinition in applicationInstance.GetControls())
        {
            if(!_definitions.Any(d => d.Equals(controlDefinition)))
            {
                _definitions.Add(controlDefinition);
            }
        }
    }
}
