/*
 * Holds one static counter shared by all instances; creating any instance resets it to zero.
 */
namespace SELVETIX
{
	public class GCcounter
	{
		public static long Count = 0;

		public GCcounter()
		{
			Count = 0;
		}
	}
}
