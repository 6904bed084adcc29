/*
 * User entity with a name and a public key.
 */
namespace Melnevia.Chat.Abstraction.Models.Entities;

using Base;

public class MelneviaUser : BaseEntity
{
    public string? Name { get; set; }
    public string? PublicKey { get; set; }
}
