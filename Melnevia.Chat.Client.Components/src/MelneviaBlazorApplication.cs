/*
 * Declares a static class whose entry method takes command-line arguments.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Logic;
using Workflow.Client;

public static class MelneviaBlazorApplication
{
    public static void MelneviaBlazorMain(string[] args)
    {
    }
}
