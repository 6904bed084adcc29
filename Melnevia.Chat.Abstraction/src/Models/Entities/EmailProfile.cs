/*
 * Links an email profile entity to a user id.
 */
namespace Melnevia.Chat.Abstraction.Models.Entities;

using Base;

public class EmailProfile : BaseEntity
{
    public string? MelneviaUserId { get; set; }
}
