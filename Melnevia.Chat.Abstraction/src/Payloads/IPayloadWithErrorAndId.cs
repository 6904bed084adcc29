namespace Melnevia.Chat.Abstraction.Payloads
{
    /// <summary>
    /// Combines the error fields with an Id, and Code and Message come from ITranslatableError.
    /// </summary>
    public interface IPayloadWithErrorAndId : IPayloadWithError, IPayload, ITranslatableError
    {
        /// <summary>
        /// Identifies the item the result refers to.
        /// </summary>
        string Id { get; set; }
    }

    /// <summary>
    ///     Interface of a response with a translatable error.
    /// </summary>
    public interface ITranslatableError
    {
        /// <summary>
        ///     Gets or sets the error code that can be used for looking up a translation.
        /// </summary>
        string Code { get; set; }

        /// <summary>
        ///     Gets or sets a error message, should be transalted before displaying to a user.
        /// </summary>
        string Message { get; set; }
    }
}
