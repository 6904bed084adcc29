/*
 * Lists the cultures offered to users and switches the culture for the current thread and for
 * threads created afterwards.
 */
using System.Globalization;

namespace Melnevia.Chat.Base.I18N;

public class CultureManager : ICultureManager
{
    /// <summary>
    /// Static and shared by all instances; a subclass may replace the list.
    /// </summary>
    public static List<CultureData> AppCultures { get; protected set; } =
    [
        new CultureData()
        {
            Code = "en-US",
            Flag = "us",
            NameKey = "english"
        },
        new CultureData()
        {
            Code = "pl-PL",
            Flag = "pl",
            NameKey = "polish"
        }
    ];

    public CultureManager()
    {
    }

    public List<CultureData> Cultures => AppCultures;

    /// <summary>
    /// Reads the calling thread's formatting culture, which SetupCulture sets.
    /// </summary>
    public string Current => Thread.CurrentThread.CurrentCulture.Name;

    public void SetupCulture(string cultureString = "en-US")
    {
        // An unknown or malformed name throws CultureNotFoundException before any culture is
        // changed.
        var culture = new CultureInfo(cultureString);

        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;

        // These defaults reach threads that haven't set their own culture, not only the caller.
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
    }
}
