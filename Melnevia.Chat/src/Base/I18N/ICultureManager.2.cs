/*
 * Contract for listing available cultures, reading the current culture name and switching
 * cultures, with en-US as the default.
 */
namespace Melnevia.Chat.Base.I18N;

public interface ICultureManager
{
    List<CultureData> Cultures { get; }

    string Current { get; }

    void SetupCulture(string cultureString = "en-US");
}
