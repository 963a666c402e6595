/*
 * Names one video adapter; the constructor stores a null name as "".
 */
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract]
	public class Video
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }

		public Video() { }

		public Video(string name)
		{
			Name = name ?? "";
		}
	}
}
