/*
 * Phone number detail whose constructor sets its Data.
 */
namespace Contacts.Model;

public class Phone(string data) : BaseContactDetail<string>(data)
{
    public override string ToString()
    {
        return Data?.ToString() ?? "(null)";
    }

    public string Normalized()
    {
        // Removes spaces only: "555 12 34" becomes "5551234", and a null Data yields empty.
        return Data?.Replace(" ", "") ?? string.Empty;
    }
}
