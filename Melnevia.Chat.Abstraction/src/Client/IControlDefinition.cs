/*
 * Pairs a control type with an application type, and answers through Shows whether it handles a
 * type.
 */
using System;
using System.Text.Json;

namespace Melnevia.Chat.Abstraction.Client;

public interface IControlDefinition
{
    Type ControlType { get; set; }

    bool Shows(Type getType);

    Type ApplicationType { get; set; }
}
