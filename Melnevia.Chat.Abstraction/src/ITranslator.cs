namespace Melnevia.Chat.Abstraction;

public interface ITranslator
{
    string this[string index] { get; }
    string ValueWithCulture(string culture, string code);
    /// <summary>
    /// Formats the message for code in the given culture, filling in args.
    /// </summary>
    string FormatWithCulture(string culture, string code, params object[] args);
    string Format(string code, params object[] args);
}

/// <summary>
/// Translator whose texts come from the resource class T.
/// </summary>
public interface ITranslator<T> : ITranslator
{
}
