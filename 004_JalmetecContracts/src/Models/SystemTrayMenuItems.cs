/*
 * Defines a tray menu entry with id, position, target URL, title, menu type, contact-form policy,
 * an unavailable message and nested run-as options. It also defines the small options type that
 * the entry embeds.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class SystemTrayMenuItem
    {
        [DataMember( Name = "id" )]
        public int Id { get; set; }

        [DataMember( Name = "position" )]
        public int Position { get; set; }

        [DataMember( Name = "url" )]
        public string URL { get; set; }

        [DataMember( Name = "title" )]
        public string Title { get; set; }

        [DataMember( Name = "menu_type" )]
        public string MenuType { get; set; }

        [DataMember(Name = "contact_form_policy")]
        public ContactFormPolicy ContactFormPolicy { get; set; }

        /// <summary>
        /// The property name ChatUnavailableMessage differs from its unavailable_message key: code
        /// uses the property name, and JSON uses the key.
        /// </summary>
        [DataMember( Name = "unavailable_message" )]
        public string ChatUnavailableMessage { get; set; }

        [DataMember( Name = "options" )]
        public SystemTrayMenuItemOptions Options { get; set; }
    }

    [DataContract]
    public class SystemTrayMenuItemOptions
    {
        [DataMember( Name = "run_as" )]
        public string RunAs { get; set; }
    }
}
