/*
 * Email address detail whose equality and hashing ignore case using the invariant culture.
 */
namespace Contacts.Model;

public class Email : BaseContactDetail<string>
{
    public override bool Equals(object? obj)
    {
        // Only another Email can match.
        return obj is Email email && Equals(email.Data);
    }

    public override bool Equals(string? other)
    {
        return other != null && Data.Equals(other, StringComparison.InvariantCultureIgnoreCase);
    }

    public override string ToString()
    {
        return Data?.ToString() ?? "(null)";
    }

    public override int GetHashCode()
    {
        // Uses the same comparer as Equals, so emails that compare equal produce equal hash codes.
        return StringComparer.InvariantCultureIgnoreCase.GetHashCode(Data);
    }
}
