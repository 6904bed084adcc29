/*
 * Keeps the known control definitions, seeded from dependency injection and extended by each
 * registered application. A lookup returns the definitions whose Shows test accepts the given
 * control type.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.Logic;

public class ControlService : IControlService
{
    private readonly IList<IControlDefinition> _definitions;

    public ControlService(IEnumerable<IControlDefinition> definitions)
    {
        // The definitions are copied into a new list so that RegisterControls can add to it.
        _definitions = [.. definitions];
    }

    public IEnumerable<IControlDefinition> GetControlsShowing(Type controlType)
    {
        // Where is evaluated lazily, so enumerating the result later also sees definitions
        // registered after this call.
        return _definitions.Where(definition => definition.Shows(controlType));
    }

    public void RegisterControls(IApp applicationInstance)
    {
        var controls = applicationInstance.GetControls();

        foreach (var controlDefinition in controls)
        {
            // A definition equal to one already in the list is skipped; duplicates inside the
            // initial seed are not removed.
            if (_definitions.Any(d => d.Equals(controlDefinition)) == false)
            {
                _definitions.Add(controlDefinition);
            }
        }
    }
}
