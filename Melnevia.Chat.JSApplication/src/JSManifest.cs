/*
 * Shape of the manifest object read from the main module. PayloadTypes holds raw JSON-schema
 * values that are compiled into payload types, and actions refer to those types by name.
 */
using System.Collections.Generic;

namespace Melnevia.Chat.JSApplication;

public class JSManifest
{
    public string description { get; set; }

    public List<JSAction> Actions { get; set; } = new List<JSAction>();

    public List<object> PayloadTypes { get; set; } = new List<object>();
}

public class JSAction
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string FunctionName { get; set; }
    public string ResultTypeName { get; set; }
    public string ArgumentTypeName { get; set; }
}
