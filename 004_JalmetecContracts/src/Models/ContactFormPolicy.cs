/*
 * Describes a contact form as a data contract: the form ID, splash-screen and success texts,
 * ticket settings, name and field requirements, a default error and custom fields. The constructor
 * fills every privately set member except Id. DefaultError and CustomFields have public setters
 * and are assigned separately. Serialized names differ from property names in places, such as Name
 * as 'title' and UserId as 'user_id'.
 */
using Jalmetec.Contracts.JsonConverters;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class ContactFormPolicy
    {
        /// <summary>
        /// The Brinefen form ID to use as the base form for displaying and submitting via the turtle
        /// </summary>
        [DataMember(Name = "id")]
        public int Id { get; private set; }

        /// <summary>
        /// The title of the form
        /// </summary>
        [DataMember(Name = "title")]
        public string Name { get; private set; }
        
        /// <summary>
        /// The URL of the image to use as a banner on the form splash screen
        /// </summary>
        [DataMember(Name = "logo_url")]
        public string LogoUrl { get; private set; }

        /// <summary>
        /// The title text of the splash screen
        /// </summary>
        [DataMember(Name = "instructions_title")]
        public string InstructionsTitle { get; private set; }

        [DataMember(Name = "instructions_body")]
        public string InstructionsBody { get; private set; }

        [DataMember(Name = "success_title")]
        public string SuccessTitle { get; private set; }

        [DataMember(Name = "success_body")]
        public string SuccessBody { get; private set; }

        [DataMember(Name = "user_id")]
        public int? UserId { get; private set; }

        [DataMember(Name = "ticket_problem_type")]
        public string TicketProblemType { get; private set; }

        [DataMember(Name = "ticket_type_id")]
        public int? TicketTypeId { get; private set; }

        /// <summary>
        /// Nullable, so an absent value stays distinguishable from an explicit false.
        /// </summary>
        [DataMember(Name = "require_name")]
        public bool? RequireName { get; private set; }

        /// <summary>
        /// Not set by the constructor, so this stays null unless it is assigned or deserialized.
        /// </summary>
        [DataMember(Name = "default_error")]
        public ErrorMessage DefaultError { get; set; }

        [DataMember(Name = "custom_fields")]
        public Dictionary<string, string> CustomFields { get; set; }

        /// <summary>
        /// The field requirement enum is read and written through StringEnumSafeConverter rather
        /// than the default enum handling, and it may be null.
        /// </summary>
        [DataMember(Name = "field_requirements")]
        [JsonConverter(typeof(StringEnumSafeConverter))]
        public RequestFormFieldRequirements? OtherFieldRequirements { get; private set; }

        /// <summary>
        /// Id is not a parameter, so an instance built here keeps Id at 0 until a serializer
        /// assigns it.
        /// </summary>
        public ContactFormPolicy(string name,
                                 string logoUrl, 
                                 string instructionsTitle, 
                                 string instructionsBody, 
                                 string successTitle, 
                                 string successBody,
                                 int? ticketAssigneeId,
                                 string ticketProblemType,
                                 int? ticketTypeId,
                                 bool? requireName,
                                 RequestFormFieldRequirements? otherFieldRequirements)
        {
            LogoUrl = logoUrl;
            Name = name;
            InstructionsTitle = instructionsTitle;
            InstructionsBody = instructionsBody;
            SuccessTitle = successTitle;
            SuccessBody = successBody;
            // The ticket assignee argument is stored as UserId, which is serialized under
            // 'user_id'.
            UserId = ticketAssigneeId;
            TicketProblemType = ticketProblemType;
            TicketTypeId = ticketTypeId;
            RequireName = requireName;
            OtherFieldRequirements = otherFieldRequirements;
        }
    }
}
