namespace Melnevia.Chat.Abstraction.AppsDescription;

/// <summary>
/// The constant MelneviaMain holds the text "MelneviaMain", because nameof returns the member's own
/// name.
/// </summary>
public interface IApplicationAction
{
    /// <summary>
    ///     Id of entry point application.
    /// </summary>
    const string MelneviaMain = nameof(MelneviaMain);

    string Id { get; set; }
    string Name { get; set; }
    List<ActionArguments> GetArguments();

    /// <summary>
    ///     Trivial actions can trigger operations like ping or action refreshing and response will look like a flash notification on
    ///     duty panel or user settings panel.
    ///     On a notification panel respond is only an error text should be notified to a user.
    /// </summary>
    bool IsUtility { get; set; }
}

public interface IApplicationAction<TContext> : IApplicationAction
{
    /// <summary>
    /// Both the arguments and the result are IPayload, and the context type is fixed by the app.
    /// </summary>
    Task<IPayload> Call(TContext context, IPayload args);
}
