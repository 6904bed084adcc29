/*
 * User as seen in a context: the entity Id plus a display name.
 */
namespace Melnevia.Chat.Abstraction.Models;
using Base;

public class UserReference : BaseEntity
{
    public string DisplayName { get; set; }
}
