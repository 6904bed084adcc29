/*
 * Bundle of services handed to apps at Init, plus a generator of read URLs for public stored
 * entities by id and invitation culture.
 */
namespace Melnevia.Chat.Abstraction;

using Client;

public interface IPlatformServices
{
    IEnveloperService EnveloperService { get; }
    IClientActionHelper ActionHelperService { get; }
    ISerializationService SerializationService { get; }
}

public interface IRepoUrlGenerator
{
    string GenerateReadPublicStoreUrl<T>(string id, string invitationCulture) where T : class, IEntity, new();
}
