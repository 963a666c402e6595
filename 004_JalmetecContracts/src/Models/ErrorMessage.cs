/*
 * Error text pair, serialized with the title under 'error_title' and the body under 'error_body'.
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
    [DataContract]
    public class ErrorMessage
    {
        [DataMember(Name = "error_body")]
        public string Body { get; set; }

        [DataMember(Name = "error_title")]
        public string Title { get; set; }
    }
}
