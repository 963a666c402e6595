/*
 * Holds an application entry and can infer a browser type from its target text.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models
{
	[DataContract]
	public class RemoteApplication
	{
	    [DataMember( Name = "title" )]
		public string Title { get; set; }

		[DataMember( Name = "application" )]
		public string Application { get; set; }

		[DataMember( Name = "type" )]
		public string Type { get; set; }

		[DataMember(Name = "contact_form_policy")]
		public ContactFormPolicy RequestFormPolicy { get; set; }

	    [DataMember( Name = "run_as" )]
	    public string RunAs { get; set; }

		public void TryGuessType()
		{
			var i = Application.IndexOf( "://", StringComparison.Ordinal );
			var url = i != -1 ? Application.Substring( i + 3 ) : Application;
			if ( url.EndsWith( @"\" ) || url.EndsWith( @"/" ) || ( !url.Contains( @"\" ) && !url.Contains( @"/" ) ) )
				Type = "browser";
        }
	}
}
