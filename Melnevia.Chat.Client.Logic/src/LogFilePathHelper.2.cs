/*
 * Builds a daily log file path under local application data and creates the logs folder first.
 */
namespace Melnevia.Chat.Client.Logic;

public static class LogFilePathHelper
{
    public static string GetLogFilePath()
    {
        var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        var logDirectory = Path.Combine(appDataFolder, "Melnevia.Chat.Client", "logs");

        Directory.CreateDirectory(logDirectory);

        // The date is taken in UTC, so each file covers one UTC day.
        return Path.Combine(logDirectory, $"MelneviaChat_{DateTime.UtcNow:yyyyMMdd}.log");
    }
}
