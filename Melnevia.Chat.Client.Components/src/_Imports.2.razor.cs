/*
 * Declares _Imports with a protected Execute method that has an empty body.
 */
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
namespace Melnevia.Chat.Client.Components;

public partial class _Imports
{
    protected void Execute()
    {
    }
}
