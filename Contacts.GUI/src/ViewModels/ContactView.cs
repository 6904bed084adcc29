/*
 * Wraps one Contact for use as a view model.
 */
using Contacts.Model;

namespace Contacts.GUI.ViewModels
{
    public class ContactView
    {
        public Contact Contact { get; set; } = null!;
    }
}
