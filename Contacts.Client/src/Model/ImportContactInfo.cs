/*
 * Holds one imported contact, flags for existing contact and public-directory visibility, and
 * FirstEmailInMelnevia.
 */
using Contacts.Model;

namespace Contacts.Client.Model;

public class ImportContactInfo
{
    public Contact Contact { get; set; }
    public bool IsAlreadyAContact { get; set; }
    public bool IsVisibleInPublicDir { get; set; }
    public string FirstEmailInMelnevia { get; set; }
}
