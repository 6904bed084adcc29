/*
 * Keeps the process's startup arguments for later readers such as AutoStart. Arguments is empty
 * until Init runs.
 */
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.Logic;

public class SystemService
{
    private readonly IInstanceInfo _instanceInfo;

    public string[] Arguments { get; private set; } = Array.Empty<string>();

    public SystemService(IInstanceInfo instanceInfo)
    {
        _instanceInfo = instanceInfo;
    }

    public void Init(string[] args)
    {
        var actualArgs = new List<string>(args);

        // On Linux the executable path is inserted first. For example, ["workflow", "job.wf"]
        // becomes [path, "workflow", "job.wf"], so index 1 is the action.
        if (_instanceInfo.IsLinux)
        {
            var processPath = System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName;
            if (!string.IsNullOrEmpty(processPath))
            {
                actualArgs.Insert(0, processPath);
            }
        }

        Arguments = actualArgs.ToArray();
    }
}
