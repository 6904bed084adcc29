/*
 * Translator whose resource base name is T's full name, looked up in T's assembly; for example, T
 * = App.Strings reads the "App.Strings" resources.
 */
using System.Reflection;
using System.Resources;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base.I18N;

public class TranslatorWithResource<T> : TranslatorWithNamesResource, ITranslator<T>
{
    public TranslatorWithResource() : base(GetResourceManager())
    {
    }

    private static ResourceManager GetResourceManager()
    {
        return new ResourceManager(typeof(T).FullName, typeof(T).Assembly);
    }
}
