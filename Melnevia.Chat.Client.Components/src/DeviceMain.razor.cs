namespace Melnevia.Chat.Client.Components;

public partial class DeviceMain;
