/*
 * Pairs a download URL with the file name it is saved under, using the url and
 * destination_file_name keys.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
	[DataContract]
	public class RequiredFile : IRequiredFile
	{
	    [DataMember( Name = "url" )]
	    public String URL { get; set; }

	    [DataMember( Name = "destination_file_name" )]
	    public String Destination { get; set; }
	}
}
