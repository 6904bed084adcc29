using System.Security;
using Microsoft.Maui.Handlers;
using Melnevia.Chat.Client.Logic;

namespace Melnevia.Chat.Client;

public partial class App : Application
{
    private Window? _window;

    public App()
    {
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        _window = new Window(new MainPage())
        {
            Title = GetWindowTitle()
        };

        return _window;
    }

    private static string GetWindowTitle()
    {
        var str = "Melnevia";
#if DEBUG
        str += " (Debug)";
#endif
        return str;
    }

    public async Task<MemoryStream> Screenshot()
    {
        var window = (Current?.Windows[0]?.Page as MainPage) ?? throw new InvalidOperationException("MainPage not found");
        return await window.ScreenShot();
    }

    public (int Width, int Height) GetWindowSize()
    {
        var window = (Current?.Windows[0]?.Page as MainPage) ?? throw new InvalidOperationException("MainPage not found");
        var desiredSize = window.DesiredSize;
        return ((int)desiredSize.Width, (int)desiredSize.Height);
    }

    //Maybe for later usage, resize content to request size by the web application
    public void ResizeWindowContent(int w, int h)
    {
        if (_window == null) return;
        var contentBorder = new { X = 16, Y = 40 };
        _window.Width = w + contentBorder.X;
        _window.Height = h + contentBorder.Y;
    }
}
