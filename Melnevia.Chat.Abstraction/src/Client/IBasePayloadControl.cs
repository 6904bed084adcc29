/*
 * Describes a control that accepts one payload type, sits in a parent frame and reports whether it
 * has actions.
 */
using System;

namespace Melnevia.Chat.Abstraction.Client
{
    public interface IBasePayloadControl
    {
        Type PayloadType { get; }

        IFrame ParentFrame { get; set; }
        bool HasActions { get; }
    }
}
