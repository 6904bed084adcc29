namespace Melnevia.Chat.Client.Controls;

/// <summary>
/// Imports Class
/// </summary>
public class _Imports 
{
    protected void Execute()
    {
    }
}
