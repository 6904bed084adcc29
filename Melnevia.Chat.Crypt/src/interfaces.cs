/*
 * Declares key-string contracts: ICrypter exposes Pub, and IDecrypter exposes Pub, Priv and a
 * settable Pass.
 */
namespace Melnevia.Chat.Crypt
{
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
}
