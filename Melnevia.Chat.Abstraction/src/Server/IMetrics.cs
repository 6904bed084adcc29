/*
 * Records named integer values; Init is declared alongside.
 */
namespace Melnevia.Chat.Abstraction.Server;

public interface IMetrics
{
    void Record(string name, int value);
    void Init();
}
