/*
 * Argument holders with one or two typed slots under a common base.
 */
namespace Melnevia.Chat.Abstraction.AppsDescription;

public class ApplicationArguments
{
    public ApplicationArguments<T, T1> Get<T, T1>()
    {
        // Throws InvalidCastException unless this instance really is ApplicationArguments<T, T1>,
        // for example when it is a one-argument holder.
        return (ApplicationArguments<T, T1>)this;
    }
}

public class ApplicationArguments<TArg1> : ApplicationArguments
{
    public TArg1 Argument1 { get; set; }
}

public class ApplicationArguments<TArg1, TArg2> : ApplicationArguments
{
    public ApplicationArguments(TArg1 argument1, TArg2 argument2)
    {
        Argument1 = argument1;
        Argument2 = argument2;
    }

    public TArg1 Argument1 { get; set; }
    public TArg2 Argument2 { get; set; }
}
