/*
 * Holds the process arguments, which stay empty until Init runs. On Linux, Init puts the running
 * executable's path in front of them when that path is known.
 */
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.Logic;

public class SystemService
{
    private readonly IInstanceInfo _instanceInfo;
    public string[] Arguments { get; private set;} = [];

    public SystemService(IInstanceInfo instanceInfo)
    {
        _instanceInfo = instanceInfo;
    }

    public void Init(string[] args)
    {
        var argsList = new List<string>(args);
        if (_instanceInfo.IsLinux)
        {
            var entryPoint = System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName;
            if (!string.IsNullOrEmpty(entryPoint))
                argsList.Insert(0, entryPoint);
        }
        Arguments = argsList.ToArray();
    }
}
