/*
 * Declares contracts exposing key strings: a public key only, or public, private and pass.
 */
using Melnevia.Chat.Abstraction.Payloads;

namespace Melnevia.Chat.Crypt;

public interface ICrypter
{
    string Pub { get; }
}

public interface IDecrypter
{
    string Pub { get; }
    string Priv { get; }
    string Pass { get; set; }
}
