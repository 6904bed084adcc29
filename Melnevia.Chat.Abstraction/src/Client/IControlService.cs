/*
 * Registers the controls of an application instance and lists the control definitions that show a
 * given type.
 */
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Abstraction.Client;

public interface IControlService
{
    IEnumerable<IControlDefinition> GetControlsShowing(Type controlType);

    void RegisterControls(IApp applicationInstance);
}
