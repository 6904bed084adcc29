namespace Melnevia.Chat.Abstraction.AppsDescription;

using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Each instance takes a fresh Id from IdProvider, so IdProvider.Init must run first.
/// </summary>
public abstract class ApplicationAction<TContext>(string name) : IApplicationAction<TContext>
{
    public string Id { get; set; } = IdProvider.Get();
    public string Name { get; set; } = name;
    public bool IsUtility { get; set; }

    public virtual List<ActionArguments> GetArguments() => new();

    public abstract Task<IPayload?> Call(TContext context, IPayload? args);

    /// <summary>
    /// "MelneviaMain" keeps its bare name. Other methods are qualified as "Namespace.Type.Method",
    /// which MatchesName relies on for suffix lookup.
    /// </summary>
    public static string GetName(MethodInfo methodInfo)
    {
        if (methodInfo.Name == "MelneviaMain")
        {
            return methodInfo.Name;
        }
        var declaringType = methodInfo.DeclaringType;
        return declaringType.FullName + "." + methodInfo.Name;
    }
}
