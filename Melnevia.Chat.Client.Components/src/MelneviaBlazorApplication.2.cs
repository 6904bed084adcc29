/*
 * Declares a static entry method that takes arguments and does nothing.
 */
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Client.Components.Layout;

public static class MelneviaBlazorApplication
{
    // required for build
    static public void MelneviaBlazorMain(string[] args)
    { 
    }
}
