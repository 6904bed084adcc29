/*
 * Process-wide id source: Init sets the factory and Get relays to it, throwing
 * InvalidOperationException until Init has run. Every ApplicationAction, and every
 * ApplicationDescription built from an app, calls Get.
 */
namespace Melnevia.Chat.Abstraction;

public static class IdProvider
{
    static IIdFactory? Factory { get; set; }

    public static string Get()
    {
        if (Factory == null)
        {
            throw new InvalidOperationException("IdProvider is not initialized");
        }

        return Factory.GenerateId();
    }

    public static void Init(IIdFactory idFactory) => Factory = idFactory;
}
