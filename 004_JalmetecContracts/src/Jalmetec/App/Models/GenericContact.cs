/*
 * Plain mutable holder for a contact's name, phone and email strings.
 */
namespace Jalmetec.App.Models
{
    public class GenericContact
    {
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
