/*
 * Init set-up plus recording of named integer metric values.
 */
namespace Melnevia.Chat.Abstraction.Server;

public interface IMetrics
{
    void Record(string name, int value);
    void Init();
}
