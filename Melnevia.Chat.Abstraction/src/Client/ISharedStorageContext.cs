/*
 * Returns the user storage that belongs to a given owner id.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface ISharedStorageContext
{
    IUserStorage GetStorageFor(string ownerId);
}
