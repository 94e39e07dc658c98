// Stand-in for OpenNETCF.DateTimeEx: the zone set is kept as the stand-in's current zone.
using OpenNETCF.Win32;

namespace OpenNETCF
{
	public static class DateTimeEx
	{
		public static TimeZoneInformation CurrentTimeZone { get; private set; }

		public static void SetTimeZoneInformation(TimeZoneInformation tzi)
		{
			CurrentTimeZone = tzi;
		}
	}
}
