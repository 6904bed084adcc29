// Stand-in for the phone book of a device (the MAUI platforms' contacts), which this machine
// lacks: the contacts the Contacts app reads from the device come from a JSON file, a list of
// Contacts.Model.Contact, e.g.
//
//     [ { "Id": "ada", "DisplayName": "Ada", "Emails": [ { "Data": "ada@example.org" } ], "Phones": [ { "Data": "+1 555 0100" } ] } ]
//
// File names that file (the head sets it from its settings); with no file the phone book is empty.
// There is no permission to ask for: reading is always allowed.
using System.Text.Json;
using Contacts.Client.Common;
using Contacts.Model;

namespace Melnevia.Chat.Client.Logic;

public class ContactsProvider : IContactsProvider
{
    public static string? File { get; set; }

    public async Task<List<Contact>?> GetAllContacts()
    {
        if (File == null || !System.IO.File.Exists(File))
            return [];

        await using var stream = System.IO.File.OpenRead(File);
        return await JsonSerializer.DeserializeAsync<List<Contact>>(stream, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public Task<bool> IsReadingAllowed() => Task.FromResult(true);

    public Task<bool> Request() => Task.FromResult(true);
}
