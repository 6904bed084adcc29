/*
 * Lists cultures, exposes the current one and sets one up, defaulting to en-US.
 */
using System.Collections.Generic;

namespace Melnevia.Chat.Base.I18N;

public interface ICultureManager
{
    List<CultureData> Cultures { get; }
    string Current { get; }

    void SetupCulture(string cultureString = "en-US");
}
