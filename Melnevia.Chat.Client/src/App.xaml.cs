/*
 * Hosts the MAUI app window. CreateWindow builds one window around MainPage and keeps it in
 * _window, which ResizeWindowContent later resizes. Screenshot and GetWindowSize instead look up
 * the current application's first window and require its page to be a MainPage, throwing
 * otherwise.
 */
using Microsoft.Maui.Controls;

namespace Melnevia.Chat.Client;

public partial class App : Application
{
    /// <summary>
    /// Set only by CreateWindow; until then ResizeWindowContent returns without doing anything.
    /// </summary>
    private Window? _window;

    public App()
    {
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        // Starts app in MainPage (Client.MainPage)
        return _window = new Window(new MainPage())
        {
            Title = GetWindowTitle()
        };
    }

    private static string GetWindowTitle()
    {
        return "Melnevia";
    }

    public async Task<MemoryStream> Screenshot()
    {
        if (Application.Current?.Windows[0]?.Page is not MainPage w)
        {
            throw new InvalidOperationException("MainPage not found");
        }
        return await w.ScreenShot();
    }

    public (int Width, int Height) GetWindowSize()
    {
        if (Application.Current?.Windows[0]?.Page is not MainPage w)
        {
            throw new InvalidOperationException("MainPage not found");
        }
        // <!-- ⚠️ Hack to get the window size -->
        var size = w.DesiredSize;
        // The casts drop fractions, so a desired width of 800.7 becomes 800.
        return ((int)size.Width, (int)size.Height);
    }

    public void ResizeWindowContent(int w, int h)
    {
        if (_window == null)
        {
            return;
        }
        // Approximation of window chrome size (non-client area: borders/title bar)
        var chrome = (Width: 16, Height: 40);

        // Set window size to content size + chrome
        _window.Width = w + chrome.Width;
        // Example: content of 800x600 gives a window of 816x640.
        _window.Height = h + chrome.Height;
    }
}
