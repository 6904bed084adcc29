/*
 * Registers controls from an application instance, then looks up definitions of the controls that
 * show a given type.
 */
using System;
using System.Collections.Generic;

namespace Melnevia.Chat.Abstraction.Client;

public interface IControlService
{
    IEnumerable<IControlDefinition> GetControlsShowing(Type controlType);
    void RegisterControls(IApp applicationInstance);
}
