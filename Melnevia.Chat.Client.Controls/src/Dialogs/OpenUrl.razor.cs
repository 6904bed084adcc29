namespace Melnevia.Chat.Client.Controls.Dialogs;

public partial class OpenUrl
{
}
