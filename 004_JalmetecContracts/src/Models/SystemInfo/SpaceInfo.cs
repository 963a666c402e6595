/*
 * Summarises a disk's capacity and free space as whole gigabytes plus a free percentage, all
 * computed once in the constructor from BigInteger byte counts.
 */
using System.Numerics;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.SystemInfo
{
	[DataContract()]
	public class SpaceInfo
	{
		[DataMember(Name = "size_gb")]
		public string SizeGb { get; private set; }

		[DataMember(Name = "free_gb")]
		public string FreeGb { get; private set; }

		[DataMember(Name = "free_percent")]
		public int FreePercent { get; private set; }

		public SpaceInfo() { }


		public SpaceInfo(BigInteger sizeInBytes, BigInteger freeInBytes)
		{
			// Shifting by 30 floors the byte count to whole GiB.
			SizeGb = (sizeInBytes >> 30).ToString();
			FreeGb = (freeInBytes >> 30).ToString();
			// Integer division truncates, so a 500 GiB disk with 123 GiB free gives 24, not 25. A
			// size of zero or less yields 0 instead of dividing by zero.
			FreePercent = (int)(sizeInBytes > 0 ? 100 * freeInBytes / sizeInBytes : 0);
		}
	}
}
