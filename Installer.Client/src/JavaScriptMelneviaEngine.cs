/*
 * Declares a class holding no state, with only an empty parameterless constructor.
 */
namespace Installer.Client
{
    public class JavaScriptMelneviaEngine
    {
        public JavaScriptMelneviaEngine()
        {
        }
    }
}
