/*
 * Declares two async initialisation steps, and only FirstInit receives the command-line arguments.
 */
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.Logic
{
    public interface IAutoStart
    {
        public Task FirstInit(string[] commandLineArguments);
        public Task SecondInit();
    }
}
