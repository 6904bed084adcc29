/*
 * Screenshot payload defaulting to image/png and a timestamped name.
 */
using System;
using Melnevia.Chat.Abstraction.Base;

namespace Diagnostics;

public class ScreenShotFile : PayloadBase64File
{
    /// <summary>
    /// Declared without override, so access through PayloadBase64File gets the base name, without
    /// .png.
    /// </summary>
    public virtual string FileName { get; set; } = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".png";
    public override string ContentType { get; set; } = "image/png";
}
