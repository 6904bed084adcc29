/*
 * Returns today's log file path under local application data, creating the logs folder first; the
 * file name carries the UTC date, so a new file starts each UTC day.
 */
namespace Melnevia.Chat.Client.Logic;

public static class LogFilePathHelper
{
    public static string GetLogFilePath()
    {
        var logFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
            "Melnevia.Chat.Client", "logs");

        Directory.CreateDirectory(logFolder);

        return Path.Combine(logFolder, $"MelneviaChat_{DateTime.UtcNow:yyyyMMdd}.log");
    }
}
