/*
 * List of contact details with a membership test and comma-joined text output.
 */
namespace Contacts.Model;

public class BaseContactDetailList<T>: List<T> where T : BaseContactDetail
{
    public BaseContactDetailList()
    {
        
    }
    public BaseContactDetailList(List<T> toList)
    {
        AddRange(toList);
    }

    /// <summary>
    /// Calls each item's own Equals, so Email items match case-insensitively through their
    /// override.
    /// </summary>
    public virtual bool Has(T value) => this.Any(x => x.Equals(value));

    public override string ToString()
    {
        return string.Join(",", this);
    }
}
