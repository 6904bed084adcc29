using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;

namespace Melnevia.Chat.Client.Base.Abstractions;

/// <summary>
/// Application entry point and context provider for a fat client.
/// Here we can define which component handles system calls
/// e.g., <see cref="System.Windows.Forms.MessageBox.Show(string?)"/> -> or similar.
/// This enables consistent UI appearance for WebBlazor, WinForms, ASPCore/Electron...
///
/// some functionality might be handed down to the client
/// to enable operation independendant from the server.
/// This base implementation hands down all implementations
/// entirely without checks.
/// </summary>
public abstract class BaseFatClientApp(ITranslator? translator = null) : BaseApp<IFatClientContext>(translator), IMelneviaClientApp
{
}
