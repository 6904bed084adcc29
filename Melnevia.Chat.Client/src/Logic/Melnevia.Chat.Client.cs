namespace Melnevia.Chat.Client.Logic;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Common;

/// <summary>
/// Stores each entity as one JSON file named by its id in a per-app subfolder; a later Save with
/// the same id overwrites the earlier file.
/// </summary>
public class MauiFileSystem: IDeviceStorage
{
    private readonly ITypeResolver typeResolver;

    public MauiFileSystem(ITypeResolver typeResolver)
    {
        this.typeResolver = typeResolver;
    }

    public async Task Save(IEntity entity)
    {
        string filename = GetLocalFilePath(entity.Id);
        // Type names are embedded in the JSON so derived entity types can be restored on Load.
        string data = serilize(entity);

        await System.IO.File.WriteAllTextAsync(filename, data);
    }

    public async Task<T?> Load<T>(string id) where T: class, IEntity
    {
        string filename = GetLocalFilePath(id);

        // A missing file means no record, so null is returned instead of an exception.
        if (!System.IO.File.Exists(filename))
            return null;

        string json = await System.IO.File.ReadAllTextAsync(filename);
        return this.deserialize<T>(json);
    }

    public Task Remove<T>(string id) where T: class, IEntity
    {
        string filename = GetLocalFilePath(id);
        // Removing an id that has no file does nothing.
        if (!System.IO.File.Exists(filename))
            return Task.CompletedTask;

        System.IO.File.Delete(filename);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Creates the subfolder on demand, so every Save, Load or Remove can run on a fresh install.
    /// </summary>
    private static string GetLocalFilePath(string filename)
    {
        // Get the path to the app's data directory
#if ANDROID || IOS || MACCATALYST || WINDOWS
        string appDataPath = FileSystem.AppDataDirectory;
#else
        string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
#endif

        // Combine with filename to get full path
        string subfoldername = "Melnevia.Chat.Client";
        string subfolderPath = Path.Combine(appDataPath, subfoldername);

        //Create a new sub folder for the application
        if (!Directory.Exists(subfolderPath))
            Directory.CreateDirectory(subfolderPath);

        return Path.Combine(subfolderPath, filename);
    }

    private string serilize(object data)
    {
        var journal = new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All };
        return Newtonsoft.Json.JsonConvert.SerializeObject(data, journal);
    }
    private T? deserialize<T>(string data)
    {
        try
        {
            // The resolver maps T's full name to the concrete type to build, which may be other
            // than T itself.
            Type type = this.typeResolver.Resolve(typeof(T).FullName!);

            var journal = new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All };
            object? deserialized = Newtonsoft.Json.JsonConvert.DeserializeObject(data, type, journal);
            return (T?)deserialized;
        }
        catch (Exception ex)
        {
            // Any parse, resolve or cast failure is rethrown as MelneviaException carrying only
            // the original message.
            throw new MelneviaException("Failed to deserialize data: " + ex.Message);
        }
    }

    public override string ToString()
    {
        // Return a readable identifier for this filesystem instance
        return "MauiFileSystem at " + GetLocalFilePath("");
    }
}
