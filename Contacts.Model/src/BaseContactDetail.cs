/*
 * Models contact details as a typed data value tagged Home, Work or Unspecified, and collects them
 * in a list whose Has check relies on each element's Equals override.
 */
using System.Diagnostics;

namespace Contacts.Model;

public enum ContactDetailType { Unspecified, Home, Work }

public abstract class BaseContactDetail
{
    protected BaseContactDetail()
    {
    }
}

public abstract class BaseContactDetail<T> : BaseContactDetail, IEquatable<T> where T : class
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private T d = null!;

    public ContactDetailType Type { get; set; } = ContactDetailType.Unspecified;

    protected BaseContactDetail()
    {
    }

    protected BaseContactDetail(T data)
    {
        Data = data;
    }

    public T Data
    {
        get => d;
        set => d = value;
    }

    /// <summary>
    /// Compares with a raw data value, not another detail; a null value never matches.
    /// </summary>
    public virtual bool Equals(T? other)
    {
        return other != null && Data.Equals(other);
    }
}

public class BaseContactDetailList<T> : List<T> where T : BaseContactDetail
{
    public BaseContactDetailList()
    {
    }

    public BaseContactDetailList(List<T> toList)
    {
        AddRange(toList);
    }

    public virtual bool Has(T value)
    {
        // Uses object Equals, so Email matches case-insensitively, while types without an
        // override, such as Phone, match only the same instance.
        return this.Any(x => x.Equals(value));
    }

    public override string ToString()
    {
        return string.Join(",", this);
    }
}
