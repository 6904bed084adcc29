/*
 * Copies the incoming payload's Culture onto a response so the response follows the caller's
 * language, and returns the response for chaining.
 */
namespace Melnevia.Chat.Abstraction.Extensions;

public static class BasePayloadExtensions
{
    public static T Respond<T>(this T response, IPayload incoming) where T : IPayload, new()
    {
        if (incoming == null)
        {
            throw new ArgumentNullException(nameof(incoming));
        }

        response.Culture = incoming.Culture;
        return response;
    }
}
