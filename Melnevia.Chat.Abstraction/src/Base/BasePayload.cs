/*
 * Payload base whose Culture starts as the culture name of the thread that creates it.
 */
namespace Melnevia.Chat.Abstraction.Base;
using System.Threading;

public class BasePayload : IPayload
{
    public string Culture { get; set; } = Thread.CurrentThread.CurrentCulture.Name;
}
