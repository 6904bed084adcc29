using System;
using System.IO;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base.Abstractions;

namespace Diagnostics;

public class App : BaseFatClientApp
{
    private readonly IWindowHandler _sc;

    public override bool IsUtility { get; } = true;

    public App(IWindowHandler sc, ITranslator<Translations> t) : base(t)
    {
        _sc = sc;
    }

    protected override async Task OnInit()
    {
        AddAction<ScreenShotFile>(ScreenShot);
        AddAction<PayloadBase64File>(SaveToDesktop);
        AddAction<PngResizeRequest, PayloadBase64File>(Resize);
        AddAction<BasePayload>(Run5SecsDelay);
        AddAction<BasePayload>(AppleScreenShots);
    }

    public async Task<BasePayload> Run5SecsDelay(IFatClientContext context)
    {
        await Task.Delay(5000);
        return new();
    }

    private Task<PayloadBase64File> Resize(IFatClientContext context, PngResizeRequest request)
    {
#if WINDOWS
        var i = request.Image;

        using MemoryStream ms = new(Convert.FromBase64String(i.D));
        using var image = System.Drawing.Image.FromStream(ms);
        using System.Drawing.Bitmap output = new(image, new System.Drawing.Size(image.Width * request.D, image.Height * request.D));
        var outputClone = output.Clone(new(0, 0, output.Width, output.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

        MemoryStream outms = new MemoryStream();

        outputClone.Save(outms, System.Drawing.Imaging.ImageFormat.Png);
        return Task.FromResult(new PayloadBase64File { D = Convert.ToBase64String(outms.ToArray()) });
#else
        // System.Drawing (GDI+) runs on Windows only.
        throw new PlatformNotSupportedException("Resize needs System.Drawing, which runs on Windows only.");
#endif
    }

    public async Task<BasePayload> AppleScreenShots(IFatClientContext arg)
    {
        await MakeScreenshot(arg, 1290, 2796, "1_iphone67");
        await MakeScreenshot(arg, 1242, 2688, "2_iphone65");
        await MakeScreenshot(arg, 1242, 2208, "3_iphone55");
        await MakeScreenshot(arg, 2048, 2732, "4_ipad6th");
        await MakeScreenshot(arg, 2048, 2732, "5_ipadPro2nd");

        _sc.SetWindowSize(1024, 500);
        await MakeScreenshot(arg, 1024, 500, "6_android_featured");

        await MakeScreenshot(arg, 1280, 720, "7_android_7inch");
        await MakeScreenshot(arg, 1920, 1080, "8_android_10inch");

        _sc.SetWindowSize(640, 480);

        return new();
    }

    private async Task MakeScreenshot(IFatClientContext arg, int w, int h, string name)
    {
        _sc.SetWindowSize(w / 2, h / 2);
        var ss = await ScreenShot(arg);
        var resized = await Resize(arg, new()
        {
            D = (2),
            Image = new PayloadBase64File { D = ss.D }
        });

        resized.FileName = $"{name}_{w}_{h}.png";

        await SaveToDesktop(arg, resized);
    }

    private async Task SaveToDesktop(IFatClientContext context, PayloadBase64File request)
    {
        if (request is not null)
        {
            var i = 0;
            do
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), i + "_" + Path.GetFileName(request.FileName));
                if (File.Exists(path))
                {
                    i++;
                    continue;
                }

                File.WriteAllBytes(path, Convert.FromBase64String(request.D));
                break;

            } while (true);
        }
    }

    public async Task<ScreenShotFile> ScreenShot(IFatClientContext arg)
    {
        var xyz = await _sc.ScreenShotBase64();
        var ret = new ScreenShotFile
        {
            D = xyz
        };

        return ret;
    }
}
