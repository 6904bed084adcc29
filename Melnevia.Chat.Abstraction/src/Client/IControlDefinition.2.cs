/*
 * Links a control type to an application type; Shows tests whether it displays a given type.
 */
using System;

namespace Melnevia.Chat.Abstraction.Client;

public interface IControlDefinition
{
    Type ControlType { get; set; }
    bool Shows(Type getType);
    Type ApplicationType { get; set; }
}
