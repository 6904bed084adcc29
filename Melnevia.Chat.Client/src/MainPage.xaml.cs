using Microsoft.Maui.Controls;

namespace Melnevia.Chat.Client;

/// <summary>
/// The app's only page: a BlazorWebView showing the device root of the components (DeviceMain).
/// </summary>
public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A PNG of the page as it is shown, positioned at its start.
    /// </summary>
    public async Task<MemoryStream> ScreenShot()
    {
        var shot = await this.CaptureAsync() ?? throw new InvalidOperationException("Screenshot not supported");
        var stream = new MemoryStream();
        await shot.CopyToAsync(stream, ScreenshotFormat.Png);
        stream.Position = 0;
        return stream;
    }
}
