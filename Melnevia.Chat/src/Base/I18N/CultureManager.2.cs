/*
 * Lists the supported cultures and switches the process culture. SetupCulture sets both the
 * formatting and UI culture on the current thread and as the defaults for other threads. An
 * unknown culture name makes the CultureInfo constructor throw CultureNotFoundException.
 */
using System.Globalization;

namespace Melnevia.Chat.Base.I18N;

public class CultureManager : ICultureManager
{
    /// <summary>
    /// Static, so every instance shares one list; the protected setter lets a subclass replace it.
    /// </summary>
    public static List<CultureData> AppCultures { get; protected set; } = [
        new()
        {
            Code = "en-US",
            Flag = "us",
            NameKey = "english",
        },
        new()
        {
            Code = "pl-PL",
            Flag = "pl",
            NameKey = "polish",
        }];

    public List<CultureData> Cultures => AppCultures;

    /// <summary>
    /// Reads only the formatting culture of the calling thread.
    /// </summary>
    public string Current => Thread.CurrentThread.CurrentCulture.Name;

    public void SetupCulture(string cultureString = "en-US")
    {
        var cultureInfo = new CultureInfo(cultureString);

        Thread.CurrentThread.CurrentCulture = cultureInfo;
        Thread.CurrentThread.CurrentUICulture = cultureInfo;
        // The defaults apply to threads that have not set their own culture.
        CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
        CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
    }
}
