/*
 * Connection state with its reason and an optional error. ToString joins the three, leaving the
 * last part empty when Error is null.
 */
namespace Melnevia.Chat.Abstraction.Models;
using Payloads;

public class ConnectionStatus
{
    public State State { get; set; }
    public Reason Details { get; set; }
    public ConnectionStatusError Error { get; set; }

    public override string ToString()
    {
        return $"{State} {Details} {Error?.ToString()}";
    }
}
