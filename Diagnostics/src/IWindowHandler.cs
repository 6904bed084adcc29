/*
 * Window access: Base64 screenshot capture and window resizing, both supplied by implementers.
 */
using System.Threading.Tasks;

namespace Diagnostics;

public interface IWindowHandler
{
    Task<string> ScreenShotBase64();
    void SetWindowSize(int w, int h);
}
