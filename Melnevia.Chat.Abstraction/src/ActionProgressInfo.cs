/*
 * Immutable progress snapshot that pairs a numeric value with optional text; Text stays null when
 * omitted.
 */
namespace Melnevia.Chat.Abstraction;

public readonly struct ActionProgressInfo
{
    readonly double value;
    public double Value => value;
    readonly string? text;
    public string? Text => text;

    public ActionProgressInfo(double value, string? text = null)
    {
        this.value = value;
        this.text = text;
    }
}
