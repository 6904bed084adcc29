/*
 * Payload carrying one value D. ToString shows that value, or an empty string when D is null.
 */
namespace Melnevia.Chat.Abstraction.Base;

public class BasePayload<T> : BasePayload 
{
    public BasePayload() { }

    public BasePayload(T data)
    {
        D = data;
    }

    public T? D { get; set; }
    
    public override string? ToString() => D?.ToString() ?? "";
}
