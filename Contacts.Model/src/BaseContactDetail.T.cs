/*
 * Generic contact detail holding a typed Data value and a Type tag, comparable directly against a
 * raw value.
 */
namespace Contacts.Model;

public abstract class BaseContactDetail<T>(T data) : BaseContactDetail, IEquatable<T> where T : class
{
    /// <summary>
    /// Chains to the primary constructor with null, so Data stays null until it is assigned.
    /// </summary>
    protected BaseContactDetail() : this(null)
    {
        
    }
    public T Data { get; set; } = data;
    public ContactDetailType Type { get; set; }


    public virtual bool Equals(T? other)
    {
        return other is not null && Data.Equals(other);
    }
}

/// <summary>
/// A non-generic base lets lists constrain on any detail type.
/// </summary>
public abstract class BaseContactDetail;
