/*
 * Token record tying a code and a device to a user id. Expiration is DateTime.MinValue until set.
 */
namespace Melnevia.Chat.Abstraction.Models.Entities;
using Base;

public class Token : BaseEntity
{
    public string? MelneviaUserId { get; set; }
    public string? Code { get; set; }
    public string? DeviceId { get; set; }
    public DateTime Expiration { get; set; }
}
