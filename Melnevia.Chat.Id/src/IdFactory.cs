/*
 * Generates 21-character random IDs from a fixed alphabet using Nanoid; the static Init method
 * registers an instance with IdProvider.
 */
using NanoidDotNet;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Id;
public class IdFactory : IIdFactory
{
    public string GenerateId()
    {
        return Nanoid.Generate("23456789abcdefghijkmnpqrstuvwxyzABCDEFGHIJKLMNPQRSTUVWXYZ", 21);
    }

    public static void Init()
    {
        IdProvider.Init(new IdFactory());
    }
}
