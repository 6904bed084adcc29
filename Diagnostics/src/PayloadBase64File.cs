/*
 * Payload holding Base64 data, plus a file name and content type.
 */
using System;
using Melnevia.Chat.Abstraction.Base;

namespace Diagnostics;

public class PayloadBase64File : BasePayload<string>
{
    /// <summary>
    /// Defaults to the local creation time, with no file extension.
    /// </summary>
    public virtual string FileName { get; set; } = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
    public virtual string ContentType { get; set; } = "text/plain";
}
