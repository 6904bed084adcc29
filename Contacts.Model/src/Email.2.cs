namespace Contacts.Model;

public class Email : BaseContactDetail<string>
{
    public Email(string data) : base(data)
    {
    }

    public override bool Equals(object? obj)
    {
        if(obj is Email email)
        {
            // Compares by the other email's Data, delegating to the string overload below.
            return Equals(email.Data);
        }
        return false;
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
        return StringComparer.InvariantCultureIgnoreCase.GetHashCode(Data);
    }
}
