namespace Melnevia.Chat.Client.Logic;

/// <summary>
/// Handler for window operations in the Melnevia Chat Client.
/// Makes a screenshot and Resizes the app window.
/// </summary>
public class WindowHandler: Diagnostics.IWindowHandler
{
    /// <summary>
    /// Initializes a new instance of the <see cref="WindowHandler"/> class.
    /// </summary>
    public WindowHandler()
    {
    }

    /// <summary>
    /// Asynchronously takes a screenshot of the current window content and returns the image as a Base64-encoded string.
    /// </summary>
    public async Task<string?> ScreenShotBase64()
    {
        // Returns null on platforms where capture is not supported.
        // Plain .NET, with no screen to capture, is one of them.
#if ANDROID || IOS || MACCATALYST || WINDOWS
        if (Microsoft.Maui.Media.Screenshot.Default.IsCaptureSupported)
        {
            // The app's stream is copied into a fresh buffer so ToArray holds exactly the captured
            // bytes.
            MemoryStream ms = new MemoryStream();
            App? a = Microsoft.Maui.Controls.Application.Current as App;
            // Throws if the current application is not App, because the cast yields null.
            MemoryStream data = await a!.Screenshot();
            // Rewinds first, since the returned stream may be positioned at its end after writing.
            data.Position = 0;
            data.CopyTo(ms);

            // Convert screenshot to Base64 string
            string base64Image = Convert.ToBase64String(ms.ToArray());
            return base64Image;
        }
#endif
        return null;
    }

    /// <summary>
    /// Resizes the window to the specified width and height.
    /// </summary>
    /// <param name="w">The width of the Content in pixels.</param>
    /// <param name="h">The height of the Content in pixels.</param>
    public void SetWindowSize(int w, int h)
    {
        // Try to cast the Application.Current to App
        App? a = Microsoft.Maui.Controls.Application.Current as App;

        // Resize the window content to the specified width and height
        a!.ResizeWindowContent(w, h);
    }
}
