/*
 * Encryption service used by SecuredData: encrypts data to a string, optionally for public keys,
 * and decrypts a string to a given type.
 */
namespace Melnevia.Chat.Abstraction;
using Client;

public interface ICrypt
{
    Task Init(IClient client);
    Task<string> Encrypt<T>(T data);
    Task<string> Encrypt<T>(T data, List<string> publicKeys);
    Task<T?> Decrypt<T>(string input);
    Task<object?> Decrypt(string input, Type type);
}
