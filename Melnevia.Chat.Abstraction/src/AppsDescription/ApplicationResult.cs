/*
 * Result holders: an empty base and a subtype holding one read-only value set at construction.
 */
namespace Melnevia.Chat.Abstraction.AppsDescription;

public class ApplicationResult
{

}

public class ApplicationResult<TResult1> : ApplicationResult
{
    public ApplicationResult(TResult1 result1)
    {
        Result1 = result1;
    }

    public TResult1 Result1 { get; }
}
