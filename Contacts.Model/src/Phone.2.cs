/*
 * Represents a phone number whose Normalized form drops spaces, e.g. "030 123 45" becomes
 * "03012345"; null data yields an empty string.
 */
namespace Contacts.Model;

public class Phone : BaseContactDetail<string>
{
    public Phone(string data) : base(data)
    {
    }

    public override string ToString()
    {
        return Data?.ToString() ?? "(null)";
    }

    public string Normalized()
    {
        return Data?.Replace(" ", "") ?? string.Empty;
    }
}
